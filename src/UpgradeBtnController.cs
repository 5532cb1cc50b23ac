/*
 * Drives one shop row for a Helmet, Boots or Shield upgrade. The row shows the level, icon, next
 * price and currency, an On/Off equip toggle, and an info panel that can be toggled. Levels and
 * equip flags live in static PlayerData fields, chosen by utilityType. initUpgradeBtn looks up the
 * next level's UpgradeMapping, which setDescription and upgradeItem then use, so it must run
 * before either of them. When PurchaseController reports an upgrade of this type, the row
 * refreshes itself, and equip changes raise OnUtilEquiped.
 */
using UnityEngine;
using System;

public class UpgradeBtnController : MonoBehaviour 
{
    /// <summary>
    /// Gives the enum the XML type name UpgradeUtilityType when it is serialized with
    /// XmlSerializer.
    /// </summary>
    [System.Xml.Serialization.XmlType("UpgradeUtilityType")]
    public enum UtilityType
    {
		Helmet,
        Boots,
        Shield
    }
	
    public UtilityType utilityType;

    public UILabel uiLabel_ItemName;
    public UILabel uiLabel_ItemLv;
	public UILabel uiLabel_ItemOnOff;
    public UILabel uiLabel_ItemPrice;
    public UILabel uiLabel_InfoDesc;
    public UILabel uiLabel_infoTitle;
    public UISlicedSprite uis_ItemOnOff;
	public UISlicedSprite uis_itemIcon;
	public UISlicedSprite uis_upgradeIcon;
	public UISlicedSprite uis_coinsIcon;
	public UISlicedSprite uis_InfoIcon;

	public bool itemIconNameNoPrefix = false;
	/// <summary>
	/// Indexed by item level, and the last index is the maximum level. With 6 names, levels 0 to 5
	/// exist and level 5 shows "Max Lv". Level 0 uses entry 0 without a character prefix.
	/// </summary>
	public string[] itemIconName;

    string itemOnBtnName = "UI_button_h_on";
	string itemOffBtnName = "UI_button_h_off";
	
	string infoDescOn = "UI_button_n_on";
	string infoDescOff = "UI_button_n_off";

	/// <summary>
	/// The coin or gem sprite and scale are chosen by the currency of currentMapping in
	/// setDescription.
	/// </summary>
	public string spriteName_coin = "UI_icon_l";
	public Vector3 spriteScale_coin = new Vector3(51, 42, 1);

	public string spriteName_gem = "UI_icon_l4";
	public Vector3 spriteScale_gem = new Vector3(40, 42, 1);

    public UISlicedSprite infoDescBox;
    public BoxCollider infoCancelBox;
    private UILocalizeWithFont _UILocalizeWithFont_itemOnOff;
    private UILocalizeWithFont _UILocalizeWithFont_infoDesc;

    /// <summary>
    /// This flag is static, so all rows share it. If row A opens its panel and sets the flag to
    /// true, then a click on row B calls enableInfoDesc(false) for B instead of opening it.
    /// </summary>
    private static bool _openedInfoDesc = false;

    /// <summary>
    /// Holds the mapping for the level after the current one. It is refreshed by initUpgradeBtn and
    /// can be null, which upgradeItem checks for.
    /// </summary>
    UpgradeMapping currentMapping;

    /// <summary>
    /// Subscribers receive the item type and its new equipped state.
    /// </summary>
    public static event System.Action<UtilityType, bool> OnUtilEquiped;

    void Awake()
    {
        // Subscribing in Awake and unsubscribing in OnDestroy keeps the static event from calling
        // rows that have been destroyed.
        addListeners();
    }

    void OnDestroy()
    {
        removeListeners();
    }

    void addListeners()
    {
        PurchaseController.OnCharUpgraded += HandlePurchaseControllerOnCharUpgraded;
    }

    void removeListeners()
    {
        PurchaseController.OnCharUpgraded -= HandlePurchaseControllerOnCharUpgraded;
    }

    void HandlePurchaseControllerOnCharUpgraded (UtilityType obj)
    {
        // Every row receives every upgrade event, so this filter makes only the matching row
        // refresh.
        if(obj == utilityType)
        {
            initUpgradeBtn();
            updateEquipItem();
        }
    }

    void initLocalize()
    {
    }
	
	public void initUpgradeBtn ()
	{
        // Reapplies the stored equip state. This also logs the analytics event and raises
        // OnUtilEquiped each time the row is initialised.
        equip(isEquipped());
        Debug.LogWarning(PlayerData.currentCharacter);
        // Looks up the mapping one level above the current one. For example, at level 2 it finds
        // the level 3 entry in the pricing map of the current character.
        currentMapping = UpgradeMapping.Find(GameCharSceneSetting.GetGameCharSceneSetting().PricingMaps[PlayerData.currentCharacter].upgradeMappings, utilityType, (getCurrentItemLv() + 1));

        setDescription();
		enableInfoDesc(false);
	}
	
	/// <summary>
	/// Returns false without a mapping. Otherwise it returns the result of the purchase attempt.
	/// </summary>
	public bool upgradeItem ()
	{
        if (currentMapping != null)
            return PurchaseController.GetInstance().tryBuyUpgrade(currentMapping);

        return false;
	}
	
	int getRequiredCoinsForUpgrade ()
	{
		// A fixed cost table by level. For example, level 2 returns 6000, and level 5 or above
		// falls through to 0.
		if (getCurrentItemLv() == 0)
			return 1000;
		else if (getCurrentItemLv() == 1)
			return 3000;
		else if (getCurrentItemLv() == 2)
			return 6000;
		else if (getCurrentItemLv() == 3)
			return 12000;
		else if (getCurrentItemLv() == 4)
			return 18000;
		
		return 0;
	}
	
	int getCurrentItemLv ()
	{
		// If the type matches none of the checks, the level stays 0.
		int lv = 0;
		
        if (utilityType == UtilityType.Boots)
			lv = PlayerData.utilsBoots;

        if (utilityType == UtilityType.Helmet)
			lv = PlayerData.utilsHelmet;
		
        if (utilityType == UtilityType.Shield)
			lv = PlayerData.utilsShield;
		
		return lv;
	}

    void setDescription ()
	{
		string name = string.Empty;
		
        switch(utilityType)
		{
            case UtilityType.Boots:
				name = "Boots";
                // "d2" pads the level to two digits, so level 3 shows as "Lv 03".
                uiLabel_ItemLv.text = "Lv " + PlayerData.utilsBoots.ToString("d2");
				break;
			
            case UtilityType.Helmet:
				name = "Helmet";
                uiLabel_ItemLv.text = "Lv " + PlayerData.utilsHelmet.ToString("d2");
				break;
			
            case UtilityType.Shield:
				name = "Shield";
                uiLabel_ItemLv.text = "Lv " + PlayerData.utilsShield.ToString("d2");
				break;
		}

		if(getCurrentItemLv() == 0)
		{
            uiLabel_ItemName.enabled = false;
            uis_itemIcon.enabled = true;
		    uis_itemIcon.spriteName = itemIconName[0];
		}
		else
		{
            uiLabel_ItemName.enabled = false;
			uis_itemIcon.enabled = true;
            // The prefix comes from the current character unless itemIconNameNoPrefix is set. For
            // example, "panda" at level 2 gives "Panda_" plus itemIconName[2].
            uis_itemIcon.spriteName = (itemIconNameNoPrefix ? string.Empty : getItemIconPrefix()) + itemIconName[getCurrentItemLv()];

		}
		
		// Below the max level, this branch reads currentMapping.cost, so a mapping must exist
		// there. "#,##0" shows 12000 as "12,000".
		if(getCurrentItemLv() >= itemIconName.Length - 1)
        {
            uiLabel_ItemPrice.text = "Max Lv";
			uis_upgradeIcon.enabled = false;
			uis_coinsIcon.enabled = false;
        }
		else
		{
            uiLabel_ItemPrice.text = currentMapping.cost.ToString("#,##0");  
			uis_upgradeIcon.enabled = true;
			uis_coinsIcon.enabled = true;

			// The two currency enums are compared as ints, so they must share numeric values.
			uis_coinsIcon.spriteName = (int)currentMapping.currency == (int)Currency.type.coin ? spriteName_coin : spriteName_gem;
			uis_coinsIcon.transform.localScale = (int)currentMapping.currency == (int)Currency.type.coin ? spriteScale_coin : spriteScale_gem;
		}
	}

	string getItemIconPrefix()
	{
		string prefix = string.Empty;

		string charName = CharacterShopController.GetInstance().getCurrentPlayerCharacters();

		// Any character name not listed here gets an empty prefix.
		switch(charName)
		{
		    case "panda":
                prefix = "Panda_";
                break;
                
            case "penguin":
                prefix = "Penguin_";
                break;
                
            case "lizard":
                prefix = "Lizard_";
                break;
                
            case "hamster":
                prefix = "Hamster_";
                break;
                
            case "rabbit":
                prefix = "Rabbit_";
                break;
                
            case "penguin_xmas":
                prefix = "Penguin_Xmas_";
                break;

			case "AstroBoy":
			case "Atom2":
			case "Atom3":
				prefix = "atom_";
				break;
			case "Uran":
				prefix = "uran_";
				break;
		}
		
		return prefix;
	}
	
	/// <summary>
	/// Refreshes the sprite and label from the stored flag without writing it back or raising
	/// OnUtilEquiped, unlike equip.
	/// </summary>
	public void updateEquipItem ()
	{
		bool b = false;
		
        if (utilityType == UtilityType.Boots)
			b = PlayerData.isUtilsBootsEquipied;

        if (utilityType == UtilityType.Helmet)
			b = PlayerData.isUtilsHelmetEquipied;
		
        if (utilityType == UtilityType.Shield)
			b = PlayerData.isUtilsShieldEquipied;
		
        uis_ItemOnOff.spriteName = b ? itemOnBtnName : itemOffBtnName;

        initLocalize();
        uiLabel_ItemOnOff.text = Localization.instance.Get(b ? "On" : "Off");
	}
	
	public void equipItem ()
	{
		// A level-0 item cannot be toggled, which matches isEquipped always reporting false at
		// level 0.
		if(getCurrentItemLv() == 0)
			return;
		
		equip(!isEquipped());
	}
	/// <summary>
	/// Writes the flag to PlayerData, updates the button sprite and label, logs an analytics event,
	/// and then notifies subscribers.
	/// </summary>
	void equip(bool b)
    {
        FlurryController.LogEvent("Character Equip - " + b, "Type", utilityType.ToString());

        if (utilityType == UtilityType.Boots)
			PlayerData.isUtilsBootsEquipied = b;
		
        if (utilityType == UtilityType.Helmet)
			PlayerData.isUtilsHelmetEquipied = b;
		
        if (utilityType == UtilityType.Shield)
			PlayerData.isUtilsShieldEquipied = b;

        uis_ItemOnOff.spriteName = b ? itemOnBtnName : itemOffBtnName;

        initLocalize();
        uiLabel_ItemOnOff.text = Localization.instance.Get(b ? "On" : "Off");

        if (OnUtilEquiped != null)
            OnUtilEquiped(utilityType, b);
    }
	
	bool isEquipped()
	{
		// At level 0 this reports not equipped, whatever flag is stored.
		if(getCurrentItemLv() == 0)
			return false;
		
        if (utilityType == UtilityType.Boots)
			return PlayerData.isUtilsBootsEquipied;
		
        if (utilityType == UtilityType.Helmet)
			return PlayerData.isUtilsHelmetEquipied;
		
        if (utilityType == UtilityType.Shield)
			return PlayerData.isUtilsShieldEquipied;

		return false;
	}
	
	public void showInfoDesc()
    {
        enableInfoDesc(!_openedInfoDesc);
	}

    /// <summary>
    /// Shows or hides the panel's box, labels and cancel collider together, and updates the shared
    /// open flag.
    /// </summary>
    void enableInfoDesc(bool b)
    {
        _openedInfoDesc = b;
        infoDescBox.enabled = b;
        uiLabel_InfoDesc.enabled = b;
        uiLabel_infoTitle.enabled = b;
        infoCancelBox.enabled = b;

		uis_InfoIcon.spriteName = _openedInfoDesc ? infoDescOn : infoDescOff;

        if (b)
        {
            Localization instance = Localization.instance;
            uiLabel_InfoDesc.text = instance.Get(getInfoDescMsgKey());
            Debug.Log(instance.Get(getInfoDescMsgKey()));

            // Each time the panel opens, a new TypewriterEffect component is added to the label's
            // object, set to 60 characters per second.
            uiLabel_InfoDesc.gameObject.AddComponent<TypewriterEffect>().charsPerSecond = 60;
        }
    }

    string getInfoDescMsgKey()
    {
        // Maps each type to its localization key. For example, Boots uses "shoe_desc".
        string s = string.Empty;
        switch (utilityType)
        {
            case UtilityType.Boots:
                s = "shoe_desc";
                break;

            case UtilityType.Helmet:
                s = "hat_desc";
                break;

            case UtilityType.Shield:
                s = "shield_desc";
                break;
        }

        return s;
    }
}
