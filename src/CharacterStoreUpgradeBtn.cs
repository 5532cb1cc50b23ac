/*
 * Handles clicks on the character store's upgrade button. It plays an activate or error sound
 * chosen by canClick. Only when canClick is true does it log an analytics event and ask
 * CharacterShopController to toggle the upgrade panel.
 */
using UnityEngine;

public class CharacterStoreUpgradeBtn : MonoBehaviour
{
    public UIButtonTween uiBtnTween_DisplayUpgrade;
    public UIButtonTween uiBtnTween_HideUpgrade;
    public bool canClick = false;

    //audio
    public string activateAudioName = "generic";
    public string errorAudioName = "error";
    public AudioClip audioActivate;
    public AudioClip audioError;

    void Start()
    {

        audioError = AudioContainer.getAudioClip(errorAudioName);
        audioActivate = AudioContainer.getAudioClip(activateAudioName);
        gameObject.audio.volume = PlayerData.settingsSoundVolume;
    }

    void OnClick()
    {

        // The sound plays before the guard, so a blocked click still gives the error clip.
        gameObject.audio.clip = canClick ? audioActivate : audioError;
        gameObject.audio.Play();
        if (!canClick) return;
        FlurryController.LogEvent("@ Char Store Toggle Upgrade Panel");
        CharacterShopController.GetInstance().toggleUpgradePanel();
    }

}
