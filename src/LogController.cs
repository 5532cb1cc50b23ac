/*
 * Passes each message unchanged to Unity's Debug.Log; it adds nothing.
 */
using UnityEngine;

public class LogController {
	public static void Log(string message){
		Debug.Log(message);
	}
}
