/*
 * Serializable data classes that describe one game's setup: bundle, characters and their prices,
 * controls, missions, leaderboards, languages, feature flags, and cost tables for consumables,
 * powerups, utilities, upgrades and daily rewards. The classes have public fields and the
 * [Serializable] attribute, so Unity can serialize them as part of other objects. The
 * parameterless constructors let them be created without arguments, and the Find helpers look up a
 * cost entry by type and level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class GameCharSceneInfo
{
    // Basic
    public string bundleID;
    public GameSeries gameSeries;
    public string ownedChar;
    public string gameScene;

    // Pricing
    public List<CharPricingInfo> charPricing;

    // In-game control and missions
    public GameControlType gameControlType;
    public List<MissionAchievement> missionAchievementList;
    public string scoreLeaderboardID; // var leaderboardID (that is used on iOS/Android)
    public string distanceLeaderboardID; // for specific game like Hulk

    // Language
    public TextAsset[] language;

    /// <summary>
    /// Feature switches for this game: continues, Google Play services, Facebook and Amazon
    /// GameCircle.
    /// </summary>
    public bool canContinue;
    public bool canGooglePlayServices;
    public bool hasFacebook;
    public bool hasAmazonGameCircle;

    /// <summary>
    /// Each table maps an item or package to the currency and amount involved.
    /// </summary>
    public ConsumablePackageMapping[] consumablePackageMappings;
    public PowerupMapping[] powerupMappings;
    public UtilMapping[] utilMappings;
    public DailyRewardMapping[] dailyRewardMappings;
}

[Serializable]
public class CharPricingInfo
{
    // Basic
	public string charType;
	/// <summary>
	/// The currency in which price is charged for this character.
	/// </summary>
	public CurrencyType currencyType;
    public int price;

    //IAP
    public string iapIndex;
    public string productId;
    public string iapPricing;

	// Upgrade
    public UpgradeMapping[] upgradeMappings;
}

[Serializable]
public class MissionAchievement
{
    public MissionsController.MissionList missionKey;
    public string missionGoogleKey;
    public MissionReward missionReward;
}

[Serializable]
public class ConsumablePackageMapping
{
    public string packageName;
    public CurrencyType type;
    public int quantity;

    public ConsumablePackageMapping () {}
    public ConsumablePackageMapping (string _name, CurrencyType _type, int _quantity) 
    {
        packageName = _name;
        type = _type;
        quantity = _quantity;
    }
}

[Serializable]
public class PowerupMapping
{
    public PowerupsController.PowerupType type;
    public int level;
    public CurrencyType currency;
    public int cost;

    public PowerupMapping () {}
    public PowerupMapping (PowerupsController.PowerupType _type, int _level, CurrencyType _currency, int _cost) 
    {
        type = _type;
        level = _level;
        currency = _currency;
        cost = _cost;
    }

    /// <summary>
    /// A linear scan that returns the first mapping matching both type and level, or null. With
    /// entries at levels 1 and 2, asking for level 2 returns the second entry, and a later
    /// duplicate is never returned.
    /// </summary>
    public static PowerupMapping Find(PowerupMapping[] mappings, PowerupsController.PowerupType type, int level)
    {
        for(int i=0; i<mappings.Length; i++)
        {
            if(mappings[i].type==type && mappings[i].level==level)
            {
                return mappings[i];    
            }
        }
        return null;
    }
}

[Serializable]
public class UtilMapping
{
    public StoreUtil.UtilityType type;
    public CurrencyType currency;
    public int cost;

    public UtilMapping () {}
    public UtilMapping (StoreUtil.UtilityType _type, CurrencyType _currency, int _cost) 
    {
        type = _type;
        currency = _currency;
        cost = _cost;
    }
}

[Serializable]
public class UpgradeMapping
{
    public UpgradeBtnController.UtilityType type;
    public int level;
    public CurrencyType currency;
    public int cost;

    public UpgradeMapping () {}
    public UpgradeMapping (UpgradeBtnController.UtilityType _type, int _level, CurrencyType _currency, int _cost) 
    {
        type = _type;
        level = _level;
        currency = _currency;
        cost = _cost;
    }

    /// <summary>
    /// Works like PowerupMapping.Find: returns the first entry matching both type and level, or
    /// null.
    /// </summary>
    public static UpgradeMapping Find(UpgradeMapping[] mappings, UpgradeBtnController.UtilityType type, int level)
    {
        for(int i=0; i<mappings.Length; i++)
        {
            if(mappings[i].type==type && mappings[i].level==level)
            {
                return mappings[i];    
            }
        }
        return null;
    }
}

[Serializable]
public class DailyRewardMapping
{
    public string item;

    public DailyRewardMapping () {}
    public DailyRewardMapping (string _item) 
    {
        item = _item;
    }
}
