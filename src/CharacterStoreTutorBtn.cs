/*
 * Tutorial button: each click advances the character-store tutorial one page and restarts its
 * sound.
 */
using UnityEngine;

public class CharacterStoreTutorBtn : MonoBehaviour {
	
	private AudioClip audioClip;
	public string audioName = "generic";
	
	void OnEnable() {
		
		audioClip = AudioContainer.getAudioClip(audioName);
		
		gameObject.audio.volume = PlayerData.settingsSoundVolume;
	}
	
	
	void OnClick() {
		CharacterShopController.GetInstance().clickedTutorNextPage();
		
		audio.clip = audioClip;
		
		if (audio.clip != null) {
			// Stopping first makes rapid clicks restart the clip.
			audio.Stop();
			audio.Play ();
		}
	}
}
