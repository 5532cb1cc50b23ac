/*
 * Runs purchasing: in-app store requests and their SDK callbacks, plus spending coins or gems on
 * characters, utilities, powerups, upgrades and energy. One persistent instance registers with the
 * SDK when the game initializes. The store callbacks then raise static events and send each bought
 * bundle through interpretIAPSucceed, which credits coins or gems or unlocks a character. A
 * soft-currency purchase checks the balance first. If it falls short, the purchase raises a
 * not-enough event and logs analytics; otherwise it deducts the cost, raises a PlayerData counter
 * and fires an upgraded event.
 */
using UnityEngine;
using System.Collections;
using Muneris;
using Muneris.VirtualStore;
using System;

public class PurchaseController : MonoBehaviour, IMunerisCallback, IProductMessageCallback, IPurchaseStatusCallback
{
	/// <summary>
	/// Lifecycle events: loading is raised before a store request, then finished, failed or
	/// cancelled from the callbacks; a deferred purchase also raises cancelled.
	/// </summary>
	public static event Action OnPurchaseLoading;
	public static event Action OnPurchaseFinished;
	public static event Action OnPurchaseFailed;
	public static event Action OnPurchaseCancelled;

	/// <summary>
	/// These carry the credited amount and the message text; the text is null for restores.
	/// </summary>
	public static event Action<int, string> OnMoneyReceived;
	public static event Action<int, string> OnGemReceived;
	/// <summary>
	/// A plain delegate field rather than an event, so outside code can assign or invoke it
	/// directly as well as subscribe.
	/// </summary>
	public static Action<string> OnFinishPurchaseChar;

	public static event Action OnPurchasedCharNotEnoughCoins;
	public static event Action OnReadyPurchaseChar;
	public static event Action OnPurchasedCharNotEnoughGems;
	public static event Action OnPurchaseStoreNotEnoughCoins;
	public static event Action OnPurchasePowerUpNotEnoughCoins;
	public static event Action OnPurchaseUpgradeNotEnoughCoins;

	public static event Action OnPurchaseStoreNotEnoughGems;
	public static event Action OnPurchasePowerUpNotEnoughGems;
	public static event Action OnPurchaseUpgradeNotEnoughGems;
	
	public static event Action<StoreUtil.UtilityType> OnUtilUpgraded;
	public static event Action<PowerupsController.PowerupType> OnPowerupUpgraded;
	public static event Action<UpgradeBtnController.UtilityType> OnCharUpgraded;
	
	/// <summary>
	/// Amounts indexed by pack number; getPackage has no range check, so an index outside the array
	/// throws IndexOutOfRangeException.
	/// </summary>
	public int[] purchaseAmount;
	
	private static PurchaseController _Instance;

	void Awake()
	{
		// A duplicate, for example from reloading a scene that holds one, destroys itself before
		// it touches _Instance, so the first instance survives and stays registered.
		if(FindObjectsOfType(typeof(PurchaseController)).Length > 1)
		{
			Debug.LogWarning("More than 1 PurchaseController?");
			DestroyImmediate(gameObject);
			return;
		}
		_Instance = this;
		DontDestroyOnLoad(gameObject);
		addListeners();
	}

	void OnDestroy()
	{
		removeListeners();
	}

	private void addListeners()
	{
		GameController.OnGameInit += onGameInit;
	}

	private void removeListeners()
	{
		GameController.OnGameInit -= onGameInit;
	}

	private void onGameInit()
	{
		// This object receives SDK purchase callbacks only after the game has raised its init
		// event.
		Muneris.Muneris.AddCallback(this);

		if (MunerisController.GetInstance().enabled)
		{
		}
	}

	public static PurchaseController GetInstance()
	{
		return _Instance;
	}

	public int getPackage(int packNum) {
		return purchaseAmount[packNum];
	}

	/// <summary>
	/// Raises loading first, then asks the SDK controller to buy, then logs an analytics event.
	/// Example: on iPhone with index "pack1", the event is itunesiap: package "&lt;SKU
	/// prefix&gt;pack1" selected.
	/// </summary>
	public static void PurchaseInAppProduct(string productIndex) {
		if(OnPurchaseLoading != null) {
			OnPurchaseLoading();
		}
		Debug.Log("WBERBARGSF " + productIndex);
		MunerisController.GetInstance().RequestPurchase(productIndex);
		FlurryController.LogEvent(GetPurchaseFlurryEventSuffix(productIndex) + "\" selected");
	}
	
	/*
	 * Purchase Delegates
	 */
	public void OnProductMessageReceive(ProductMessage productMessage)
	{
		// Credits every bundle in the message before logging it.
		this.interpretIAPSucceed(productMessage);
		
		LogController.Log("OnProductMessageReceive: " + productMessage.ToString() );
	}
	
	public void OnProductPackagePurchase(ProductPackage productPackage, VirtualStoreException exception)
	{
		// A null exception means success; a cancellation is recognised by its exception type; any
		// other exception counts as a failure and shows the failure popup.
		if ( exception == null )
		{
			if(OnPurchaseFinished != null) OnPurchaseFinished();
			LogController.Log("OnProductPurchaseComplete: " + productPackage.ToString() );
			FlurryController.LogEvent("@ Purchase success, Package " + productPackage.PackageId + " from " + GameController.GetInstance().currentGameState);
		}
		else if( exception is VirtualStorePurchaseCancelledException )
		{
			if(OnPurchaseCancelled != null) OnPurchaseCancelled();
			LogController.Log("OnProductPurchaseCancel: " + productPackage.ToString() );
		}
		else
		{
			if(OnPurchaseFailed != null) OnPurchaseFailed();
			this.interpretIAPFailed(productPackage);
			LogController.Log(exception.ToString());
			LogController.Log("OnProductPurchaseFail: " + productPackage.ToString() );
			Localization localization = Localization.instance;
		}
	}
	
	/// <summary>
	/// A deferred purchase is reported to listeners as a cancellation, not a failure.
	/// </summary>
	public void OnProductPackageDefer(ProductPackage productPackage, VirtualStoreException exception)
	{
		if(OnPurchaseCancelled != null) OnPurchaseCancelled();
		LogController.Log("OnProductPackageDefer: " + productPackage.ToString() );
	}
	
	public void OnProductPackageRestore(System.Collections.Generic.List<ProductPackage> productPackages, VirtualStoreException exception)
	{
		if ( exception == null )
		{
			// A restore credits each bundle of each package the same way as a fresh purchase, with
			// no message text.
			foreach( ProductPackage p in productPackages )
			{
				LogController.Log(p.ToString());
				foreach(ProductPackageBundle bundle in p.ProductPackageBundles){
					this.interpretIAPSucceed(bundle.Product.ProductId, bundle.Quantity, null);
				}
			}
			LogController.Log("OnProductRestoreComplete: " );
		}
		else
		{
			LogController.Log("OnProductRestoreFail: " + exception );
		}
	}

	/// <summary>
	/// Does the same work as the success branch of OnProductPackagePurchase.
	/// </summary>
	public void OnProductPurchaseComplete(ProductPackage productPackage)
	{
		if(OnPurchaseFinished != null) OnPurchaseFinished();
		LogController.Log("OnProductPurchaseComplete: " + productPackage.ToString() );
		FlurryController.LogEvent("@ Purchase success, Package " + productPackage.PackageId + " from " + GameController.GetInstance().currentGameState);
	}

	/// <summary>
	/// Does the same work as the failure branch of OnProductPackagePurchase.
	/// </summary>
	public void OnProductPurchaseFail(ProductPackage productPackage, VirtualStoreException e)
	{
		if(OnPurchaseFailed != null) OnPurchaseFailed();
		this.interpretIAPFailed(productPackage);
		LogController.Log(e.ToString());
		LogController.Log("OnProductPurchaseFail: " + productPackage.ToString() );
		Localization localization = Localization.instance;
	}
	
	public void OnProductPurchaseCancel(ProductPackage productPackage) {
		if(OnPurchaseCancelled != null) OnPurchaseCancelled();
		LogController.Log("OnProductPurchaseCancel: " + productPackage.ToString() );
	}
	
	public void OnProductRestoreComplete(System.Collections.ArrayList productPackages) {
		// The list is non-generic, so the foreach casts each element to ProductPackage and throws
		// InvalidCastException on any other type.
		foreach( ProductPackage p in productPackages )
			{
				LogController.Log(p.ToString());
				foreach(ProductPackageBundle bundle in p.ProductPackageBundles){
					this.interpretIAPSucceed(bundle.Product.ProductId, bundle.Quantity, null);
				}
			}
			LogController.Log("OnProductRestoreComplete: " );
	}

	public void OnProductRestoreFail(VirtualStoreException e) {
		LogController.Log("OnProductRestoreFail: " + e );
	}
	
#region unknown
	/*
	 * IAP processing
	 */
	
	private void interpretIAPSucceed(string productId, int? quantity, string msg) {
		// Coin and gem IDs are matched against fixed, case-sensitive spellings, so "COINS" falls
		// through to the character lookup. The quantity must be non-null, because .Value throws
		// InvalidOperationException on null. Example: "Coins" with quantity 500 raises
		// OnMoneyReceived(500, msg).
		if(productId == "coins" || productId == "Coins" || productId == "Money" || productId == "Gem" || productId == "GamePoint")
		{
			int incomingPoint = quantity.Value;
			if(productId == "coins" || productId == "Coins" || productId == "Money")
			{
				if(OnMoneyReceived != null) OnMoneyReceived(incomingPoint, msg);
			}
			else if(productId == "Gem" || productId == "GamePoint")
			{
				if(OnGemReceived != null) OnGemReceived(incomingPoint, msg);
			}
		}
		else
		{
			// Any other ID is treated as a character; an ID with no mapped character is logged and
			// credits nothing.
			string charName = GameCharSceneSetting.GetGameCharSceneSetting().productIdToChar(productId);

			if (charName == null)
			{
				LogController.Log ("unknown productID");
				return;
			}

			LogController.Log("finish purchase character: " + charName);

			// Unlocks before notifying, so listeners already see the character as owned.
			PlayerData.setCharacterUnlocked(charName, true);

			if(OnFinishPurchaseChar != null)
				OnFinishPurchaseChar(charName);
		}
	}

	private void interpretIAPSucceed(ProductMessage p)
	{
		foreach(ProductPackageBundle bundle in p.ProductPackageBundles)
		{
			// The message's text goes along with each bundle's credit.
			this.interpretIAPSucceed(bundle.Product.ProductId, bundle.Quantity, p.GetText(string.Empty));
		}	
	}

	private void interpretIAPSucceed(ProductPackage p)
	{
		foreach(ProductPackageBundle bundle in p.ProductPackageBundles){
				this.interpretIAPSucceed(bundle.Product.ProductId, bundle.Quantity, null);
			}
	}

	private void interpretIAPFailed(ProductPackage p)
	{
        // The popup is skipped when no menu controller exists, but the failure analytics event is
        // still logged.
        if (MenuController.GetInstance() != null)
        {
		    Localization localization = Localization.instance;
		    MenuController.ShowPopUP(localization.Get("Purchase Failed"));
        }
		FlurryController.LogEvent(GetPurchaseFlurryEventSuffix(p.PackageId) + "\" failed");
		Debug.Log ("Purchase Failed: " + p.PackageId);
	}
	
	/// <summary>
	/// Chooses a store label from the runtime platform, splitting Android by the configured
	/// platform, then adds the configured SKU prefix and the product index. Example: on Android
	/// with the Amazon config and index "gold", the result is amazoniap: package "&lt;SKU
	/// prefix&gt;gold. Callers append the closing quote and the verb.
	/// </summary>
	public static string GetPurchaseFlurryEventSuffix(string productIndex)
	{
		string suffix = string.Empty;
		if(Application.platform == RuntimePlatform.Android)
		{
			if (AppConfigController.GetCurrentAppConfig().platform == Platform.AMAZON)
			{
				suffix = "amazoniap: package \"";
			}
			else
			{
				suffix = "googleiap: package \"";
			}
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			suffix = "itunesiap: package \"";
		}
		else if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			suffix = "editoriap: package \"";
		}
		else
		{
			suffix = "iap: package \"";
		}
		return suffix + AppConfigController.GetCurrentAppConfig().productSKUPrefix + productIndex;
	}
#endregion
	
	public void purchaseCharacter(string character)
	{
		// The route depends on the character's configured currency; any currency other than Coin,
		// IAP or Gem does nothing.
		if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(character) == CurrencyType.Coin)
		{
			int currentMoney = PlayerData.currency;
			// The price is 0 for a character already unlocked, so buying it again costs nothing
			// and raises the finish event again.
			int requiredPrice = this.getRequiredPriceForPurchase(character);

			// A balance equal to the price is enough: with 300 coins and a price of 300, the check
			// passes and the balance drops to 0.
			if (requiredPrice > currentMoney)
			{
				Debug.Log ("Not enough money");
				if (OnPurchasedCharNotEnoughCoins != null)
				{
					OnPurchasedCharNotEnoughCoins.Invoke ();
				}
				FlurryController.LogEvent ("Not Enough Coins", "From Character Store Buy Char", character.ToString ());
				return;
			}
		
			PlayerData.currency = PlayerData.currency - requiredPrice;

			PlayerData.setCharacterUnlocked(character, true);

			if (OnFinishPurchaseChar != null)
				OnFinishPurchaseChar (character);
			
		} 
		else if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(character) == CurrencyType.IAP)
		{
			string productId = GameCharSceneSetting.GetGameCharSceneSetting().getPurchaseCharIAPIndex(character);

			// The IAP index only allows the purchase to proceed; the store request uses the
			// package ID from charToPackageId. If that ID is empty, OnReadyPurchaseChar still
			// fires but no request is made.
			if (productId!=null && productId!="")
			{
				if (OnReadyPurchaseChar != null)
				{
					OnReadyPurchaseChar.Invoke ();
				}
				string packageId = GameCharSceneSetting.GetGameCharSceneSetting().charToPackageId(character);
				if (packageId != null && packageId != "")
				{
					// The unlock happens later, when the store callback credits this character's
					// product ID.
					PurchaseInAppProduct(packageId);	
				}
			}


		} 
		else if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(character) == CurrencyType.Gem)
		{
			// Works like the coin branch above, but spends gems.
			int currentGem = PlayerData.gems;
			int requiredPrice = this.getRequiredPriceForPurchase(character);

			if (requiredPrice > currentGem)
			{
				Debug.Log ("Not enough gems");
				if (OnPurchasedCharNotEnoughGems != null)
				{
					OnPurchasedCharNotEnoughGems.Invoke ();
				}
				FlurryController.LogEvent ("Not Enough Gems", "From Character Store Buy Char", character.ToString());
				return;
			}
			
			PlayerData.gems = PlayerData.gems - requiredPrice;
			
			PlayerData.setCharacterUnlocked(character, true);
			
			if (OnFinishPurchaseChar != null)
				OnFinishPurchaseChar(character);
		
		}
	}

	public int getRequiredPriceForPurchase(string character)
	{
		// Owned characters return 0, which purchaseCharacter treats as free.
		if (PlayerData.getCharacterUnlocked(character))
			return 0;
		
		return GameCharSceneSetting.GetGameCharSceneSetting ().getCharPricing (character);
	}

	public string getRequiredIAPForPurchase(string character)
	{
		// Owned characters return null; otherwise this returns the configured IAP price string.
		if (PlayerData.getCharacterUnlocked(character))
			return null;
		
		return GameCharSceneSetting.GetGameCharSceneSetting ().getCharIAPPricing (character);
	}
	
	public void tryBuyUtil(UtilMapping map)
	{
		// Any currency other than Coin is checked against gems. Example: cost 50 with 40 gems
		// raises the store gem shortfall event and spends nothing.
		if(map.cost > (map.currency == CurrencyType.Coin ? PlayerData.currency : PlayerData.gems))
		{
			switch(map.currency)
			{
			case CurrencyType.Coin:
				if (OnPurchaseStoreNotEnoughCoins != null)
				{
					OnPurchaseStoreNotEnoughCoins.Invoke();
				}
				FlurryController.LogEvent ("Not Enough Coins", "From Store Utility", map.type.ToString());
				break;
			case CurrencyType.Gem:
				if (OnPurchaseStoreNotEnoughGems != null)
				{
					OnPurchaseStoreNotEnoughGems.Invoke();
				}
				FlurryController.LogEvent ("Not Enough Gems", "From Store Utility", map.type.ToString());
				break;
			}
		}
		else {
			if(map.currency == CurrencyType.Coin)
			{
				PlayerData.currency -= map.cost;
			}
			else if(map.currency == CurrencyType.Gem)
			{
				PlayerData.gems -= map.cost;
			}
			
			// Each successful purchase adds one use of the chosen utility.
			switch(map.type)
			{
			case StoreUtil.UtilityType.Ahead1000:
				PlayerData.utilsAhead1000 ++;
				break;
			case StoreUtil.UtilityType.Ahead2500:
				PlayerData.utilsAhead2500 ++;
				break;
			case StoreUtil.UtilityType.Resurrect:
				PlayerData.utilsResurrect ++;
				break;
			}
			
			FlurryController.LogEvent ("Utility Upgrade", "Type", map.type.ToString());
			
			if(OnUtilUpgraded != null)
			{
				OnUtilUpgraded(map.type);
			}
		}
	}
	
	public void tryBuyPowerup(PowerupMapping map)
	{
		// Reads the stored level first, because the purchase is allowed only while that level is
		// below map.level.
		int currentPowerupLvl = 0;
		switch(map.type) 
		{
		case PowerupsController.PowerupType.Boost:
			currentPowerupLvl = PlayerData.powerupBoost;
			break;
		case PowerupsController.PowerupType.CoinValue:
			currentPowerupLvl = PlayerData.powerupCoinValues;
			break;
		case PowerupsController.PowerupType.Invisible:
			currentPowerupLvl = PlayerData.powerupInvisibility;
			break;
		case PowerupsController.PowerupType.Magnet:
			currentPowerupLvl = PlayerData.powerupMagnet;
			break;
		case PowerupsController.PowerupType.MegaCoin:
			currentPowerupLvl = PlayerData.powerupMegaCoin;
			break;
		default:
			Debug.LogError("unsupported powerup type");
			return;
		}
		// Example: Magnet at level 2 with map.level 3 passes; with map.level 2 it logs an error
		// and spends nothing.
		if(currentPowerupLvl >= map.level) {
			Debug.LogError("currentPowerupLvl >= map.level");
			return;
		}
		
		if(map.cost > (map.currency == CurrencyType.Coin ? PlayerData.currency : PlayerData.gems))
		{
			switch(map.currency)
			{
			case CurrencyType.Coin:
				if (OnPurchasePowerUpNotEnoughCoins != null)
				{
					OnPurchasePowerUpNotEnoughCoins.Invoke();
				}
				FlurryController.LogEvent ("Not Enough Coins", "From Store PowerUp upgrade", map.type.ToString());
				break;
			case CurrencyType.Gem:
				if (OnPurchasePowerUpNotEnoughGems != null)
				{
					OnPurchasePowerUpNotEnoughGems.Invoke();
				}
				FlurryController.LogEvent ("Not Enough Gems", "From Store PowerUp upgrade", map.type.ToString());
				break;
			}
		}
		else {
			if(map.currency == CurrencyType.Coin)
			{
				PlayerData.currency -= map.cost;
			}
			else if(map.currency == CurrencyType.Gem)
			{
				PlayerData.gems -= map.cost;
			}
			
			// The level rises by exactly one per purchase rather than being set to map.level.
			switch(map.type) 
			{
			case PowerupsController.PowerupType.Boost:
				PlayerData.powerupBoost ++;
				break;
			case PowerupsController.PowerupType.CoinValue:
				PlayerData.powerupCoinValues ++;
				break;
			case PowerupsController.PowerupType.Invisible:
				PlayerData.powerupInvisibility ++;
				break;
			case PowerupsController.PowerupType.Magnet:
				PlayerData.powerupMagnet ++;
				break;
			case PowerupsController.PowerupType.MegaCoin:
				PlayerData.powerupMegaCoin ++;
				break;
			}
			// The level logged is map.level minus one.
			FlurryController.LogEvent ("Powerup Upgrade - " + map.type.ToString() + " (since v1.1.1)", "level", (map.level-1).ToString());
			
			if(OnPowerupUpgraded != null)
			{
				OnPowerupUpgraded(map.type);
			}
		}
		
	}
	
	/// <summary>
	/// Follows the same flow as tryBuyPowerup for character upgrades, but returns whether the
	/// upgrade happened. A type not listed here reads as level 0.
	/// </summary>
	public bool tryBuyUpgrade(UpgradeMapping map) {
		int currentPowerupLvl = 0;
		bool upgradeSuccess = false;
		switch(map.type) 
		{
		case UpgradeBtnController.UtilityType.Boots:
			currentPowerupLvl = PlayerData.utilsBoots;
			break;
		case UpgradeBtnController.UtilityType.Helmet:
			currentPowerupLvl = PlayerData.utilsHelmet;
			break;
		case UpgradeBtnController.UtilityType.Shield:
			currentPowerupLvl = PlayerData.utilsShield;
			break;
		}
		if(currentPowerupLvl >= map.level) {
			Debug.LogError("currentPowerupLvl >= map.level");
			return false;
		}
		
		if(map.cost > (map.currency == CurrencyType.Coin ? PlayerData.currency : PlayerData.gems))
		{
			switch(map.currency)
			{
			case CurrencyType.Coin:
				if (OnPurchaseUpgradeNotEnoughCoins != null)
				{
					OnPurchaseUpgradeNotEnoughCoins.Invoke();
				}
				// The event names the current character and records type and level as, for
				// example, Boots_2 when map.level is 3.
				FlurryController.LogEvent ("Not Enough Coins", "From Character Store Upgrade " + PlayerData.currentCharacter, map.type.ToString() + "_" + (map.level-1).ToString());
				upgradeSuccess = false;
				break;
			case CurrencyType.Gem:
				if (OnPurchaseUpgradeNotEnoughGems != null)
				{
					OnPurchaseUpgradeNotEnoughGems.Invoke();
				}
				FlurryController.LogEvent ("Not Enough Gems", "From Character Store Upgrade " + PlayerData.currentCharacter, map.type.ToString() + "_" + (map.level-1).ToString());
				upgradeSuccess = false;
				break;
			}

		}
		else {
			upgradeSuccess = true;
			if(map.currency == CurrencyType.Coin)
			{
				PlayerData.currency -= map.cost;
			}
			else if(map.currency == CurrencyType.Gem)
			{
				PlayerData.gems -= map.cost;
			}

			switch(map.type) 
			{
			case UpgradeBtnController.UtilityType.Boots:
				PlayerData.utilsBoots ++;
			break;
			case UpgradeBtnController.UtilityType.Helmet:
				PlayerData.utilsHelmet ++;
			break;
			case UpgradeBtnController.UtilityType.Shield:
				PlayerData.utilsShield ++;
			break;
			}

			// This logs map.level itself, unlike the shortfall events above, which log map.level
			// minus one.
			FlurryController.LogEvent ("Character Upgrade - " + map.type.ToString() + " (since v1.1.1)", "level", map.level.ToString());

			if(OnCharUpgraded != null)
			{
				OnCharUpgraded(map.type);
			}
        }
		return upgradeSuccess;
    }

	
	public bool tryBuyEnergy() {
		// Spends one gem for five energy; with no gems it raises the store gem shortfall event and
		// returns false without changing energy.
		if (PlayerData.gems < 1) {
			if (OnPurchaseStoreNotEnoughGems != null)
			{
				OnPurchaseStoreNotEnoughGems.Invoke();
			}
			return false;
		}
		
		PlayerData.gems--;
		PlayerData.energy += 5;
		return true;
	}

	public void c_buy(string package)
	{
		// Passes a package ID straight to the store purchase flow.
		PurchaseInAppProduct (package);
	}
}
