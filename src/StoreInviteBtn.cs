/*
 * Shows the invite button only for a locked character bought with Friends, with the required count
 * grouped by thousands, such as 1,200. A click opens the Referral view through MenuController.
 */
using UnityEngine;

public class StoreInviteBtn : MonoBehaviour
{
    public UILabel num;
    public void updatePriceBtn(string pc)
    {
        if (PlayerData.getCharacterUnlocked(pc))
        {
            gameObject.SetActive(false);
        }
        else if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(pc) == CurrencyType.Friends)
        {
            gameObject.SetActive(true);
            num.text = PurchaseController.GetInstance().getRequiredPriceForPurchase(pc).ToString("#,##0");

        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void OnClick()
    {
        MenuController.GetInstance().AddView(UIViewType.Referral);
    }
}
