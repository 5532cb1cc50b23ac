// Stand-in for Easy Save 2 (ES2): each value kept as JSON in its own file under Application.persistentDataPath.
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Empty, and ignored by Save, Load and Exists, unlike Easy Save 2, where settings such as
/// encryption apply.
/// </summary>
public class ES2Settings
{
}

public static class ES2
{
	static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

	public static void Save<T>(T value, string path, ES2Settings settings = null)
	{
		string file = Path.Combine(Application.persistentDataPath, path);
		string dir = Path.GetDirectoryName(file);
		if (dir != "")
			Directory.CreateDirectory(dir);
		File.WriteAllText(file, JsonSerializer.Serialize(value, options));
	}

	public static T Load<T>(string path, ES2Settings settings = null)
	{
		string file = Path.Combine(Application.persistentDataPath, path);
		if (!File.Exists(file))
			throw new FileNotFoundException("ES2: nothing saved at " + path);
		return JsonSerializer.Deserialize<T>(File.ReadAllText(file), options);
	}

	public static bool Exists(string path, ES2Settings settings = null)
	{
		return File.Exists(Path.Combine(Application.persistentDataPath, path));
	}
}
