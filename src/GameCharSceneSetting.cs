using UnityEngine;
using System.Collections.Generic;

// The shipped game, character and pricing data, read once from Resources/GameCharSceneInfo.
public class GameCharSceneSetting {
	static GameCharSceneSetting _instance;

	GameCharSceneInfo _info;
	Dictionary<string, CharPricingInfo> _pricingMaps = new Dictionary<string, CharPricingInfo>();

	public static GameCharSceneSetting GetGameCharSceneSetting(){
		if (_instance == null){
			_instance = new GameCharSceneSetting();
		}
		return _instance;
	}

	GameCharSceneSetting(){
		_info = ESXMLSerializer.DeserializeString<GameCharSceneInfo>(Resources.Load<TextAsset>("GameCharSceneInfo").text);
		foreach (CharPricingInfo p in _info.charPricing){
			_pricingMaps[p.charType] = p;
		}
		// Characters shipped without their own gear prices use the starting character's.
		foreach (CharPricingInfo p in _info.charPricing){
			if (p.upgradeMappings == null || p.upgradeMappings.Length == 0){
				p.upgradeMappings = _pricingMaps[_info.ownedChar].upgradeMappings;
			}
		}
	}

	public GameCharSceneInfo getGameCharSceneInfo(){
		return _info;
	}

	// Pricing by charType.
	public Dictionary<string, CharPricingInfo> PricingMaps {
		get { return _pricingMaps; }
	}

	public GameSeries getGameSeriesType(){
		return _info.gameSeries;
	}

	// Unknown characters count as coin-priced.
	public CurrencyType getBuyCharCurrencyType(string charType){
		return _pricingMaps.ContainsKey(charType) ? _pricingMaps[charType].currencyType : CurrencyType.Coin;
	}

	public int getCharPricing(string charType){
		return _pricingMaps.ContainsKey(charType) ? _pricingMaps[charType].price : 0;
	}

	// The store price text of an in-app character.
	public string getCharIAPPricing(string charType){
		return _pricingMaps.ContainsKey(charType) ? _pricingMaps[charType].iapPricing : null;
	}

	public string getPurchaseCharIAPIndex(string charType){
		return _pricingMaps.ContainsKey(charType) ? _pricingMaps[charType].iapIndex : null;
	}

	// The store package bought for an in-app character is its productId.
	public string charToPackageId(string charType){
		return _pricingMaps.ContainsKey(charType) ? _pricingMaps[charType].productId : null;
	}

	// Null when no character is sold under that product id.
	public string productIdToChar(string productId){
		foreach (CharPricingInfo p in _info.charPricing){
			if (!string.IsNullOrEmpty(p.productId) && p.productId == productId){
				return p.charType;
			}
		}
		return null;
	}

	public string getAchievementGoogleKey(MissionsController.MissionList mission){
		foreach (MissionAchievement m in _info.missionAchievementList){
			if (m.missionKey == mission){
				return m.missionGoogleKey;
			}
		}
		return null;
	}
}
