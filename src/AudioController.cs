using UnityEngine;

/// <summary>
/// Owns the AudioSource that plays UI sounds.
/// </summary>
public class AudioController : MonoBehaviour {
	public AudioSource uiAudio;

	static AudioController _instance;

	public static AudioController GetInstance(){
		return _instance;
	}

	void Awake(){
		_instance = this;
	}
}
