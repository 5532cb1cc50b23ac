/*
 * Shows the buy button for one locked character and starts its purchase. A click hands the
 * character name to PurchaseController. When that controller raises OnFinishPurchaseChar,
 * finishPurchasing logs the purchase, reruns updatePriceBtn and raises the static OnPurchasedChar
 * event. updatePriceBtn hides the button for unlocked characters and otherwise shows the coin, gem
 * or IAP price layout chosen by the character's currency type.
 */
using UnityEngine;
using System;
using ES2Types;

public class StoreCharacter : MonoBehaviour
{
    public string character;
    public UILabel costLabel;
    public UILabel iapLabel;
    public UISprite uis_coinIcon;
    public UISprite uis_gemIcon;

    //audio
    public string activateAudioName = "error";
    public string chingAudioName = "ui_purchase";
    public AudioClip audioChing;
    public AudioClip audioActivate;

    private string purchasingItemName = null;
    /// <summary>
    /// Static, so listeners hear a purchase from any StoreCharacter instance without holding a
    /// reference to one.
    /// </summary>
    public static event Action OnPurchasedChar;

    void Awake()
    {
        addListener();
    }
    void Start()
    {
        audioChing = AudioContainer.getAudioClip(chingAudioName);
        audioActivate = AudioContainer.getAudioClip(activateAudioName);
        gameObject.audio.volume = PlayerData.settingsSoundVolume;
    }

    private void addListener()
    {
        PurchaseController.OnFinishPurchaseChar += onFinishedPurchaseChar;
    }

    private void removeListener()
    {
        PurchaseController.OnFinishPurchaseChar -= onFinishedPurchaseChar;
    }
    /// <summary>
    /// The subscription is on a static event, so it must be removed here or the event would keep a
    /// reference to this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        removeListener();
    }

    /// <summary>
    /// itemName is not compared with character, so every live StoreCharacter refreshes its button
    /// and raises OnPurchasedChar on each finished character purchase.
    /// </summary>
    private void onFinishedPurchaseChar(string itemName)
    {
        finishPurchasing();
    }

    void OnClick()
    {
        PurchaseController.GetInstance().purchaseCharacter(character);
    }

    void finishPurchasing()
    {
        FlurryController.LogEvent("Character Purchase", "Type", character.ToString());

        updatePriceBtn(character);

        if (OnPurchasedChar != null) OnPurchasedChar();
    }

    /// <summary>
    /// Stores pc as the current character, then picks a layout in which only the matching currency
    /// icon stays enabled. Currency types other than Coin, IAP and Gem, such as Friends, hide this
    /// button entirely.
    /// </summary>
    public void updatePriceBtn(string pc)
    {
        character = pc;
        if (PlayerData.getCharacterUnlocked(character))
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);

            if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(pc) == CurrencyType.Coin)
            {
                costLabel.enabled = true;
                if(uis_coinIcon!=null)uis_coinIcon.enabled = true;
                if(uis_gemIcon!=null)uis_gemIcon.enabled = false;
                if (iapLabel != null) iapLabel.enabled = false;
                // The format groups thousands, so a price of 12500 shows as 12,500 with the
                // current culture's separator.
                costLabel.text = String.Format("{0:#,##0}", PurchaseController.GetInstance().getRequiredPriceForPurchase(character));

            }
            else if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(pc) == CurrencyType.IAP)
            {
                costLabel.enabled = false;
                if (uis_coinIcon != null) uis_coinIcon.enabled = false;
                if (uis_gemIcon != null) uis_gemIcon.enabled = false;
                if (iapLabel != null)
                {
                    iapLabel.enabled = true;
                    // A null or empty IAP price string is shown as an empty label.
                    iapLabel.text = !string.IsNullOrEmpty(PurchaseController.GetInstance().getRequiredIAPForPurchase(character)) ? PurchaseController.GetInstance().getRequiredIAPForPurchase(character) : string.Empty;
                }
            }
            else if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(pc) == CurrencyType.Gem)
            {
                costLabel.enabled = true;
                if (uis_coinIcon != null) uis_coinIcon.enabled = false;
                if (iapLabel != null) iapLabel.enabled = false;
                if (uis_gemIcon != null) uis_gemIcon.enabled = true;
                costLabel.text = String.Format("{0:#,##0}", PurchaseController.GetInstance().getRequiredPriceForPurchase(character));
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
