using UnityEngine;

public class LocalSaveConfig {
	public static ES2Settings ES2Config = new ES2Settings();

	// One file per saved value, under Application.persistentDataPath.
	public static string GetSavePath(string name){
		return name + ".txt";
	}
}
