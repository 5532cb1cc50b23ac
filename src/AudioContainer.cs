using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the game's sound clips, set in the inspector, and finds them by name.
/// </summary>
public class AudioContainer : MonoBehaviour {
	public List<AudioClip> audioClips = new List<AudioClip>();

	static AudioContainer _instance;

	void Awake(){
		_instance = this;
	}

	/// <summary>
	/// Null when there is no container yet or no clip of that name.
	/// </summary>
	public static AudioClip getAudioClip(string name){
		if (_instance == null || string.IsNullOrEmpty(name)) return null;
		foreach (AudioClip clip in _instance.audioClips){
			if (clip != null && clip.name == name) return clip;
		}
		return null;
	}
}
