/*
 * Holds promotion data as serializable lists, one per category (characters, character upgrades,
 * store items, in-app purchases, consumables), each entry naming what is promoted with its
 * description, thumbnail, discount and button type. PromotionController exposes one such
 * collection to the inspector; its private helpers roll random numbers and compare a stored time
 * with the current time.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PromotionClass 
{		
	public List<PromotionInfo> charPromotionInfo;
	public List<PromotionInfo> charUpgradePromotionInfo;
	public List<PromotionInfo> storePromotionInfo;
	public List<PromotionInfo> iapPromotionInfo;
	public List<PromotionInfo> consumablePromotionInfo;
}

[System.Serializable]
public class PromotionInfo
{
	public string playerCharacters;

	public UpgradeBtnController.UtilityType upgardUtilityType;
	
	public int iapPackageNum;

	public StoreUtil.UtilityType storeUtilityType;

	public PowerupsController.PowerupType powerUpType;

	public string desc;

	public string thumbNailName;

	public float discount;

	public PromotionBtnType promotionBtnType;
}

public class PromotionController : MonoBehaviour {
	public PromotionClass PromotionClassList = new PromotionClass();

	private void genPromotion()
	{
		//pull the dice
		int diceRoll = UnityEngine.Random.Range (0, 3);
		// Integer Random.Range excludes its maximum, so diceRoll is 0, 1 or 2.
		if(diceRoll == 0)
		{
		}
		else if(diceRoll == 1)
		{
		}
		else if(diceRoll == 2)
		{
		}
	}
	
	/***<summary>
	 *  promotion array of character
	 *  <summary>***/
	private void promoteCharType()
	{
		// DateTime.Parse throws if the stored string is not a parseable date; a negative diff
		// means the stored time has already passed.
		var diff = (float)((System.DateTime.Parse( PlayerData.nextCollectStampTime ) - TimeManager.GetCurrentDateTime()).TotalSeconds);
		if( diff < 0 )
		{
			
		}
	}
	
	/***<summary>
	 *  promotion array of powerup
	 *  <summary>***/
	private void promotePowerUpType()
	{
		//pull the dice
		int diceRoll = UnityEngine.Random.Range (0, 2);
		if(diceRoll == 0)
		{
			
		}
		else if(diceRoll == 1)
		{
			
		}
	}
	
	/***<summary>
	 *  promotion array of IAP
	 *  <summary>***/
	private void promoteIAPType()
	{
		//pull the dice
		int diceRoll = UnityEngine.Random.Range (0, 5);
	}
}
