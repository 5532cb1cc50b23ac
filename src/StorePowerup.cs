/*
 * Displays one powerup's upgrade row and forwards purchases. Start finds the five level pips and
 * the description localizers, then init reads the player's stored level and looks up the mapping
 * for the next level. setDescription then draws the pips, cost, currency icon and a current/next
 * description pair. After a purchase, PurchaseController raises OnPowerupUpgraded and the matching
 * row reruns init. Static helpers turn in-game powerup levels into distances and durations.
 */
using UnityEngine;
public class StorePowerup : MonoBehaviour
{
    /// <summary>
    /// Which powerup this row sells. It is set in the inspector and selects the stored level, the
    /// mapping and the description keys.
    /// </summary>
    public PowerupsController.PowerupType powerupType;
    public UILabel costLabel;
    public UILabel currentDescLabel;
    public UILabel upgradeDescLabel;
    public UISprite currencySprite;

    /// <summary>
    /// Level pips, looked up by child name in Start. Pip n is shown once the stored level exceeds
    /// n-1.
    /// </summary>
    GameObject _power1;
    GameObject _power2;
    GameObject _power3;
    GameObject _power4;
    GameObject _power5;

    /// <summary>
    /// Localizers on the two description labels. setDescription sets their keys and calls Localize.
    /// </summary>
    UILocalizeWithFont _UIlocalize_currentDesc;
    UILocalizeWithFont _UIlocalize_upgradeDesc;

    /// <summary>
    /// Mapping for the next level to buy, set by init. Null means no mapping was found, which hides
    /// the cost and currency icon and makes clicks do nothing.
    /// </summary>
    PowerupMapping currentMap = null;

    /// <summary>
    /// Sprite names for the currency icon. Only Coin is tested, and every other currency uses the
    /// gem name.
    /// </summary>
    public string spriteName_coin = "UI_icon_l";
    public string spriteName_gem = "UI_icon_l4";


    void Start()
    {
        // Requires children named power1_B to power5_B. FindChild returns null for a missing
        // child, so reading .gameObject throws. The pips must exist before init, because
        // setDescription switches them.
        _power1 = transform.FindChild("power1_B").gameObject;
        _power2 = transform.FindChild("power2_B").gameObject;
        _power3 = transform.FindChild("power3_B").gameObject;
        _power4 = transform.FindChild("power4_B").gameObject;
        _power5 = transform.FindChild("power5_B").gameObject;


        _UIlocalize_currentDesc = currentDescLabel.GetComponent<UILocalizeWithFont>();
        _UIlocalize_upgradeDesc = upgradeDescLabel.GetComponent<UILocalizeWithFont>();

        // init runs before subscribing. Later refreshes come only through the upgrade event.
        init();
        addListeners();
    }

    void OnDestroy()
    {
        removeListeners();
    }

    void addListeners()
    {
        PurchaseController.OnPowerupUpgraded += HandlePurchaseControllerOnPowerupUpgraded;
    }

    void removeListeners()
    {
        PurchaseController.OnPowerupUpgraded -= HandlePurchaseControllerOnPowerupUpgraded;
    }


    /// <summary>
    /// Looks up the mapping for the level above the stored one. Example: with
    /// PlayerData.powerupMagnet at 2, level becomes 3, and the Magnet mapping for level 3 is what a
    /// click would buy. An unlisted type leaves level at 0.
    /// </summary>
    void init()
    {
        int level = 0;

        switch (powerupType)
        {
            case PowerupsController.PowerupType.Boost:
                level = PlayerData.powerupBoost + 1;
                break;
            case PowerupsController.PowerupType.CoinValue:
                level = PlayerData.powerupCoinValues + 1;
                break;
            case PowerupsController.PowerupType.Invisible:
                level = PlayerData.powerupInvisibility + 1;
                break;
            case PowerupsController.PowerupType.Magnet:
                level = PlayerData.powerupMagnet + 1;
                break;
            case PowerupsController.PowerupType.MegaCoin:
                level = PlayerData.powerupMegaCoin + 1;
                break;
        }

        PowerupMapping nextMap = null;

        // Prices and currency come from the scene's powerupMappings list rather than from this
        // component.
        nextMap = PowerupMapping.Find(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().powerupMappings, powerupType, level);
        // setDescription reads both currentMap and the stored level, so it must run after the map
        // is updated.
        currentMap = nextMap;

        setDescription();

    }

    void HandlePurchaseControllerOnPowerupUpgraded(PowerupsController.PowerupType type)
    {
        // The event is shared by all powerup rows, so each row ignores upgrades of other types.
        if (type != this.powerupType) return;
        init();
    }

    /// <summary>
    /// Price checks, payment and raising the upgrade event are left to PurchaseController. This
    /// method only passes the next-level mapping.
    /// </summary>
    void OnClick()
    {

        if (currentMap != null)
        {

            PurchaseController.GetInstance().tryBuyPowerup(currentMap);
        }
    }

    /// <summary>
    /// Returns the stored level itself, one below the level init looks up. Unlisted types give 0.
    /// </summary>
    int getPowerupLevel()
    {
        if (this.powerupType == PowerupsController.PowerupType.Magnet)
        {
            return PlayerData.powerupMagnet;
        }
        else if (this.powerupType == PowerupsController.PowerupType.MegaCoin)
        {
            return PlayerData.powerupMegaCoin;
        }
        else if (this.powerupType == PowerupsController.PowerupType.Invisible)
        {
            return PlayerData.powerupInvisibility;
        }
        else if (this.powerupType == PowerupsController.PowerupType.Boost)
        {
            return PlayerData.powerupBoost;
        }
        else if (this.powerupType == PowerupsController.PowerupType.CoinValue)
        {
            return PlayerData.powerupCoinValues;
        }
        return 0;
    }
    
    /// <summary>
    /// Redraws the whole row from the stored level and currentMap, so it can be rerun after any
    /// upgrade.
    /// </summary>
    void setDescription()
    {


        int level = getPowerupLevel();
        // Pips fill from the left: level 3 shows power1 to power3 and hides power4 and power5.
        _power1.SetActive(level > 0);
        _power2.SetActive(level > 1);
        _power3.SetActive(level > 2);
        _power4.SetActive(level > 3);
        _power5.SetActive(level > 4);

        if (currentMap != null)
        {
            costLabel.gameObject.SetActive(true);
            // D4 pads to four digits, so a cost of 500 shows as 0500. Longer costs keep all their
            // digits.
            costLabel.text = currentMap.cost.ToString("D4");
        }
        else
        {
            costLabel.gameObject.SetActive(false);
        }



        // Keys pair the current effect with the next upgrade's effect. Level 0 shows the powerup's
        // name and unlock text, and level 5 shows Maximum as the upgrade. A level outside 0 to 5
        // sets no key and leaves the previous keys in place.
        switch (this.powerupType)
        {
            case PowerupsController.PowerupType.Magnet:
                if (level == 0)
                {
                    _UIlocalize_currentDesc.key = "Coin Magnet";
                    _UIlocalize_upgradeDesc.key = "magnet_unlock";
                }
                if (level == 1)
                {
                    _UIlocalize_currentDesc.key = "magnet_100";
                    _UIlocalize_upgradeDesc.key = "upgrade_250m";
                }
                if (level == 2)
                {
                    _UIlocalize_currentDesc.key = "magnet_250";
                    _UIlocalize_upgradeDesc.key = "upgrade_2x";
                }
                if (level == 3)
                {
                    _UIlocalize_currentDesc.key = "magnet_250_2x";
                    _UIlocalize_upgradeDesc.key = "upgrade_450m";
                }
                if (level == 4)
                {
                    _UIlocalize_currentDesc.key = "magnet_450_2x";
                    _UIlocalize_upgradeDesc.key = "upgrade_3x";
                }
                if (level == 5)
                {
                    _UIlocalize_currentDesc.key = "magnet_450_3x";
                    _UIlocalize_upgradeDesc.key = "Maximum";
                }

                break;
            case PowerupsController.PowerupType.MegaCoin:
                if (level == 0)
                {
                    _UIlocalize_currentDesc.key = "Bonus Coin";
                    _UIlocalize_upgradeDesc.key = "bonus_unlock";
                }
                if (level == 1)
                {
                    _UIlocalize_currentDesc.key = "bonus_50";
                    _UIlocalize_upgradeDesc.key = "upgrade_75c";
                }
                if (level == 2)
                {
                    _UIlocalize_currentDesc.key = "bonus_75";
                    _UIlocalize_upgradeDesc.key = "upgrade_100c";
                }
                if (level == 3)
                {
                    _UIlocalize_currentDesc.key = "bonus_100";
                    _UIlocalize_upgradeDesc.key = "upgrade_125c";
                }
                if (level == 4)
                {
                    _UIlocalize_currentDesc.key = "bonus_125";
                    _UIlocalize_upgradeDesc.key = "upgrade_150c";
                }
                if (level == 5)
                {
                    _UIlocalize_currentDesc.key = "bonus_150";
                    _UIlocalize_upgradeDesc.key = "Maximum";
                }

                break;
            case PowerupsController.PowerupType.Invisible:
                if (level == 0)
                {
                    _UIlocalize_currentDesc.key = "Invisibility";
                    _UIlocalize_upgradeDesc.key = "flying_unlock";
                }
                if (level == 1)
                {
                    _UIlocalize_currentDesc.key = "invisibility_150";
                    _UIlocalize_upgradeDesc.key = "upgrade_250m";
                }
                if (level == 2)
                {
                    _UIlocalize_currentDesc.key = "invisibility_250";
                    _UIlocalize_upgradeDesc.key = "upgrade_350m";
                }
                if (level == 3)
                {
                    _UIlocalize_currentDesc.key = "invisibility_350";
                    _UIlocalize_upgradeDesc.key = "upgrade_450m";
                }
                if (level == 4)
                {
                    _UIlocalize_currentDesc.key = "invisibility_450";
                    _UIlocalize_upgradeDesc.key = "upgrade_600m";
                }
                if (level == 5)
                {
                    _UIlocalize_currentDesc.key = "invisibility_600";
                    _UIlocalize_upgradeDesc.key = "Maximum";
                }

                break;
            case PowerupsController.PowerupType.Boost:
                if (level == 0)
                {
                    _UIlocalize_currentDesc.key = "Flying Boost";
                    _UIlocalize_upgradeDesc.key = "flying_unlock";

                }
                if (level == 1)
                {
                    _UIlocalize_currentDesc.key = "flying_150";
                    _UIlocalize_upgradeDesc.key = "upgrade_250m";
                }
                if (level == 2)
                {
                    _UIlocalize_currentDesc.key = "flying_250";
                    _UIlocalize_upgradeDesc.key = "upgrade_350m";
                }
                if (level == 3)
                {
                    _UIlocalize_currentDesc.key = "flying_350";
                    _UIlocalize_upgradeDesc.key = "upgrade_450m";
                }
                if (level == 4)
                {
                    _UIlocalize_currentDesc.key = "flying_450";
                    _UIlocalize_upgradeDesc.key = "upgrade_600m";
                }
                if (level == 5)
                {
                    _UIlocalize_currentDesc.key = "flying_600";
                    _UIlocalize_upgradeDesc.key = "Maximum";
                }
                break;
            case PowerupsController.PowerupType.CoinValue:
                if (level == 0)
                {
                    _UIlocalize_currentDesc.key = "Coin Value";
                    _UIlocalize_upgradeDesc.key = "coin_unlock";
                }
                if (level == 1)
                {
                    _UIlocalize_currentDesc.key = "coin_2x_1500";
                    _UIlocalize_upgradeDesc.key = "upgrade_2x_1000m";
                }
                if (level == 2)
                {
                    _UIlocalize_currentDesc.key = "coin_2x_1000";
                    _UIlocalize_upgradeDesc.key = "upgrade_3x_3000m";
                }
                if (level == 3)
                {
                    _UIlocalize_currentDesc.key = "coin_3x_3000";
                    _UIlocalize_upgradeDesc.key = "upgrade_3x_2500m";
                }
                if (level == 4)
                {
                    _UIlocalize_currentDesc.key = "coin_3x_2500";
                    _UIlocalize_upgradeDesc.key = "upgrade_3x_2000m";
                }
                if (level == 5)
                {
                    _UIlocalize_currentDesc.key = "coin_3x_2000";
                    _UIlocalize_upgradeDesc.key = "Maximum";
                }
                break;

        }

        // Localize is called explicitly so the new keys take effect at once.
        _UIlocalize_currentDesc.Localize();
        _UIlocalize_upgradeDesc.Localize();

        if (currencySprite != null)
        {
            if (currentMap != null)
            {
                currencySprite.gameObject.SetActive(true);
                // Any currency other than Coin gets the gem sprite.
                currencySprite.spriteName = currentMap.currency == CurrencyType.Coin ? spriteName_coin : spriteName_gem;
            }
            else
            {
                currencySprite.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Maps the in-game invisibility level to a distance: levels 1 to 5 give 150, 250, 350, 450 and
    /// 600, and any other value gives 0.
    /// </summary>
    public static int GetInvisibilityDistance()
    {
        if (GameController.PowerupInvisibility == 1)
        {
            return 150;
        }
        else if (GameController.PowerupInvisibility == 2)
        {
            return 250;
        }
        else if (GameController.PowerupInvisibility == 3)
        {
            return 350;
        }
        else if (GameController.PowerupInvisibility == 4)
        {
            return 450;
        }
        else if (GameController.PowerupInvisibility == 5)
        {
            return 600;
        }
        return 0;
    }

    /// <summary>
    /// Uses the same table as GetInvisibilityDistance, read from GameController.PowerupBoost.
    /// </summary>
    public static int GetBoostDistance()
    {

        if (GameController.PowerupBoost == 1)
        {
            return 150;
        }
        else if (GameController.PowerupBoost == 2)
        {
            return 250;
        }
        else if (GameController.PowerupBoost == 3)
        {
            return 350;
        }
        else if (GameController.PowerupBoost == 4)
        {
            return 450;
        }
        else if (GameController.PowerupBoost == 5)
        {
            return 600;
        }
        return 0;
    }

    /// <summary>
    /// Levels 1 to 3 give 100, 250 and 250, and any level of 4 or more gives 450. Zero or negative
    /// levels give 0.
    /// </summary>
    public static int GetMagnetDuration()
    {
        if (GameController.PowerupMagnet == 1)
        {
            return 100;
        }
        else if (GameController.PowerupMagnet == 2)
        {
            return 250;
        }
        else if (GameController.PowerupMagnet == 3)
        {
            return 250;
        }
        else if (GameController.PowerupMagnet >= 4)
        {
            return 450;
        }
        return 0;
    }
}
