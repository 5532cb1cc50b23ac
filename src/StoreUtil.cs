/*
 * Shows one consumable utility in the store and sends purchases to PurchaseController.
 * initFromMapping fills the labels, icon, cost and currency icon from a UtilMapping, and sets
 * which player property the quantity label displays. Rows built by StoreController get their
 * mapping that way before Start. A row placed directly in a scene has no mapping by Start, which
 * then builds one from built-in coin prices.
 */
using UnityEngine;

public class StoreUtil : MonoBehaviour
{
    public enum UtilityType
    {
        Resurrect,
        Ahead1000,
        Ahead2500,
        Energyx5,
    }

    /// <summary>
    /// Only used by Start when building a default mapping. initFromMapping goes by the mapping's
    /// own type.
    /// </summary>
    public UtilityType utilityType;

    public UILabel costLabel;
    public UILabel descLabel1;
    public UILabel descLabel2;
    public UILabel quantity;
    public UISprite icon;
    public UISprite currencyIcon;

    UILocalizeWithFont _UIlocalize_desc1;
    UILocalizeWithFont _UIlocalize_desc2;

    /// <summary>
    /// Set by initFromMapping. OnClick passes it to tryBuyUtil.
    /// </summary>
    UtilMapping map = null;

    public string spriteName_1000 = "UI_icon_g";
    public string spriteName_2500 = "UI_icon_f";
    public string spriteName_res = "UI_icon_o";
    public string desc1key_1000 = "Ahead 400m";
    public string desc1key_2500 = "Ahead 800m";
    public string desc1key_res = "Resurrect";
    public string desc2key_1000 = "boost_400_desc";
    public string desc2key_2500 = "boost_800_desc";
    public string desc2key_res = "resurrect_desc";
    public string spriteName_coin = "UI_icon_l";
    public string spriteName_gem = "UI_icon_l2";

    void Start()
    {
        // Skipped when initFromMapping already ran, so a given mapping is not overwritten.
        if (this.map == null)
        {
            map = new UtilMapping();
            switch (utilityType)
            {
                case UtilityType.Ahead1000:
                    map.cost = 1000;
                    map.currency = CurrencyType.Coin;
                    map.type = utilityType;
                    break;
                case UtilityType.Ahead2500:
                    map.cost = 15000;
                    map.currency = CurrencyType.Coin;
                    map.type = utilityType;
                    break;
                case UtilityType.Resurrect:
                    map.cost = 3000;
                    map.currency = CurrencyType.Coin;
                    map.type = utilityType;
                    break;
            }
            initFromMapping(map);
        }
    }


    void OnClick()
    {
        PurchaseController.GetInstance().tryBuyUtil(map);
    }


    public void initFromMapping(UtilMapping mapping)
    {
        // Fetched here rather than in Start because StoreController calls this method before Start
        // runs.
        _UIlocalize_desc1 = descLabel1.GetComponent<UILocalizeWithFont>();
        _UIlocalize_desc2 = descLabel2.GetComponent<UILocalizeWithFont>();

        map = mapping;

        // Adds the property label if it is missing, then empties its parameter list so repeated
        // calls do not pile up properties.
        if(quantity.GetComponent<UIPropertyLabel>()==null)
            quantity.gameObject.AddComponent<UIPropertyLabel>();
        UIPropertyLabel uipl = quantity.GetComponent<UIPropertyLabel>();
        if (uipl.parameters == null) uipl.parameters = new System.Collections.Generic.List<UIPropertyType>();
        else uipl.parameters.Clear();

        // Energyx5 has no case here, so such a mapping keeps the previous keys and icon and gets
        // no quantity property.
        switch (map.type)
        {
            case StoreUtil.UtilityType.Ahead1000:
                _UIlocalize_desc1.key = desc1key_1000;
                _UIlocalize_desc2.key = desc2key_1000;

                if (icon != null)
                {
                    icon.spriteName = spriteName_1000;
                }
                uipl.parameters.Add(UIPropertyType.int_UtilsAhead1000);
                break;
            case StoreUtil.UtilityType.Ahead2500:
                _UIlocalize_desc1.key = desc1key_2500;
                _UIlocalize_desc2.key = desc2key_2500;
                if (icon != null)
                {
                    icon.spriteName = spriteName_2500;
                }
                uipl.parameters.Add(UIPropertyType.int_UtilsAhead2500);

                break;
            case StoreUtil.UtilityType.Resurrect:
                _UIlocalize_desc1.key = desc1key_res;
                _UIlocalize_desc2.key = desc2key_res;
                if (icon != null)
                {
                    icon.spriteName = spriteName_res;
                }
                uipl.parameters.Add(UIPropertyType.int_UtilsResurrect);
                break;
        }
        // Plain ToString has no grouping: 15000 shows as 15000.
        costLabel.text = map.cost.ToString();

        if (currencyIcon != null)
        {
            // Currencies other than Coin and Gem leave the icon's sprite unchanged.
            switch (map.currency)
            {
                case CurrencyType.Coin:
                    currencyIcon.spriteName = spriteName_coin;
                    break;
                case CurrencyType.Gem:
                    currencyIcon.spriteName = spriteName_gem;
                    break;
            }
        }

        _UIlocalize_desc1.Localize();
        _UIlocalize_desc2.Localize();
    }
}
