/*
 * Routes clicks on a character item's Upgrade, Enable or Info button to UpgradeBtnController,
 * logging an analytics event and playing a sound for that type. The clip and volume are loaded in
 * OnEnable, so a change of type or sound setting applies the next time the button is enabled.
 */
using UnityEngine;

public class UpgradeBtn : MonoBehaviour 
{

    public enum UpgradeBtnType
    {
        Upgrade,
        Enable,
        Info
    }

    public UpgradeBtnController upgradeBtnController;
    public UpgradeBtnType upgradeBtnType = UpgradeBtnType.Upgrade;

    //audio
    public string upgradeAudioName = "ui_purchase";
    public string infoAudioName = "generic";
    public string enableAudioName = "ui_on_off_items";
    /// <summary>
    /// Chosen in OnEnable from upgradeBtnType. All three click paths play it.
    /// </summary>
    AudioClip audioClip;

    void OnEnable()
    {
        switch (upgradeBtnType)
        {
            case UpgradeBtnType.Enable:
                audioClip = AudioContainer.getAudioClip(enableAudioName);
                break;
            case UpgradeBtnType.Info:
                audioClip = AudioContainer.getAudioClip(infoAudioName);
                break;
            case UpgradeBtnType.Upgrade:
                audioClip = AudioContainer.getAudioClip(upgradeAudioName);
                break;
        }
        gameObject.audio.volume = PlayerData.settingsSoundVolume;
    }
    void OnClick()
    {
        switch (upgradeBtnType)
        {
            case UpgradeBtnType.Enable:
                FlurryController.LogEvent("@ Clicked Enable/Disable Char Item");
                upgradeBtnController.equipItem();
                audio.clip = audioClip;
                // Stop before Play restarts the clip when clicks come faster than the clip lasts.
                if (audio.clip != null) { audio.Stop(); audio.Play(); }
                break;
            case UpgradeBtnType.Upgrade:
                FlurryController.LogEvent("@ Clicked Upgrade Char Item");
                // The purchase sound plays only when upgradeItem reports success. A failed upgrade
                // is silent here.
                if (upgradeBtnController.upgradeItem())
                {
                    audio.clip = audioClip;
                    if (audio.clip != null) { audio.Stop(); audio.Play(); }
                }
                break;
            case UpgradeBtnType.Info:
                FlurryController.LogEvent("@ Clicked Item Info");
                upgradeBtnController.showInfoDesc();
                audio.clip = audioClip;
                if (audio.clip != null) { audio.Stop(); audio.Play(); }
                break;
                
        }
    }

}
