/*
 * On enable, loads the generic clip at the saved volume; on click, plays it, logs an analytics
 * event and closes the pop-up.
 */
using UnityEngine;

public class PopUpBtn : MonoBehaviour {

	AudioClip audioActivate;

	void OnEnable()
	{
		//load audio
		audioActivate = AudioContainer.getAudioClip("generic");
		audio.volume = PlayerData.settingsSoundVolume;
		audio.clip = audioActivate;

	}

	void OnClick()
	{
		if(audio.clip != null)
				audio.Play();

		FlurryController.LogEvent("@ Close Pop Up");
		MenuController.ClosePopUp();
	}
}
