/*
 * Handles a character-store button click: it plays the button's sound, logs an analytics event,
 * and then either closes the shop or moves the preview to the next or previous character,
 * depending on characterShopBtnType.
 */
using UnityEngine;

public class CharacterShopBtn : MonoBehaviour {
	

	public enum CharacterShopBtnType {
		Back,
		Next,
		Previous,
	}

	public CharacterShopBtnType characterShopBtnType;

    private AudioClip audioActivate;
	public string activateAudioName = "generic";
	
	/// <summary>
	/// The clip and volume are read each time the button is enabled, so a volume change made while
	/// the button was hidden applies the next time it is shown.
	/// </summary>
	void OnEnable() {
		
		audioActivate = AudioContainer.getAudioClip(activateAudioName);
		
		gameObject.audio.volume = PlayerData.settingsSoundVolume;
		gameObject.audio.clip = audioActivate;
	}
	
	void OnClick() {
		
		if (audio.clip != null) {
			audio.Play ();
		}
		
		
		// Each case forwards to the CharacterShopController singleton, which must already have run
		// Awake.
		switch (characterShopBtnType) {
            case CharacterShopBtnType.Back:
				FlurryController.LogEvent("@ Char Store Back Page Btn");
				CharacterShopController.GetInstance().enableShop(false);
			break;
		case CharacterShopBtnType.Next:
				FlurryController.LogEvent("@ Char Store Next Page Btn");
				CharacterShopController.GetInstance().switchToNextCharacter();
			break;
		case CharacterShopBtnType.Previous:
				FlurryController.LogEvent("@ Char Store Previous Page Btn");
				CharacterShopController.GetInstance().switchToPreviousCharacter();
			break;
		}
	}
}
