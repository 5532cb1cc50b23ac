// Stand-in for Easy Save 2 (ES2): values kept as JSON in files under Application.persistentDataPath.
// A path "file.txt?tag=name" keeps each tag as its own value in the file; a plain path holds one value.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public class ES2Settings
{
}

public static class ES2
{
	static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

	public static void Save<T>(T value, string path, ES2Settings settings = null)
	{
		string file, tag;
		Split(path, out file, out tag);
		JsonObject values = Read(file) ?? new JsonObject();
		values[tag] = JsonSerializer.SerializeToNode(value, options);
		string dir = Path.GetDirectoryName(file);
		if (dir != "")
			Directory.CreateDirectory(dir);
		File.WriteAllText(file, values.ToJsonString());
	}

	public static T Load<T>(string path, ES2Settings settings = null)
	{
		string file, tag;
		Split(path, out file, out tag);
		JsonObject values = Read(file);
		if (values == null || !values.ContainsKey(tag))
			throw new FileNotFoundException("ES2: nothing saved at " + path);
		JsonNode node = values[tag];
		return node == null ? default(T) : node.Deserialize<T>(options);
	}

	public static bool Exists(string path, ES2Settings settings = null)
	{
		string file, tag;
		Split(path, out file, out tag);
		JsonObject values = Read(file);
		return values != null && values.ContainsKey(tag);
	}

	static void Split(string path, out string file, out string tag)
	{
		tag = "";
		int q = path.IndexOf('?');
		if (q >= 0)
		{
			foreach (string part in path.Substring(q + 1).Split('&'))
				if (part.StartsWith("tag="))
					tag = part.Substring(4);
			path = path.Substring(0, q);
		}
		file = Path.Combine(Application.persistentDataPath, path);
	}

	static JsonObject Read(string file)
	{
		return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) as JsonObject : null;
	}
}
