/*
 * A purchase button that acts only while the IAP or not-enough-coins view is on top or current. It
 * plays a ching sound, then either opens the offer wall for the free types or buys a store
 * product. The product ID is a fixed coins1–coins5 string for the packs, or the inspector's
 * packageName for Package.
 */
using UnityEngine;

public class IAPBtn : MonoBehaviour {
	public enum IAPType {
		Pack1,Pack2,Pack3,Pack4,Pack5,
		Free,
		FreeCoinsFromStore,
		FreeCoinsFromCharStore,
		FreeCoinsFromTitle,
		Package
	}
	public IAPType iapType;
	public string packageName = string.Empty;
	public string chingAudioName = "generic";
	public string activeAudioName = "mission";
	
	private AudioClip audioChing;
	private AudioClip audioActivate;
	
	/// <summary>
	/// Runs on every enable, so clips and volume follow the current setting each time the button
	/// appears.
	/// </summary>
	void OnEnable() {
		audioChing = AudioContainer.getAudioClip(chingAudioName);
		audioActivate = AudioContainer.getAudioClip(activeAudioName);
		gameObject.audio.volume = PlayerData.settingsSoundVolume;
	}
	
	void OnClick() {
		Debug.Log(MenuController.GetInstance().currentView);
		Debug.Log(MenuController.GetInstance().GetTopView());
		// Clicks from any other view are ignored, so no sound plays and no purchase starts.
		if(!(MenuController.GetInstance().GetTopView() == UIViewType.IAP ||
				MenuController.GetInstance().GetTopView() == UIViewType.NotEnoughCoins||
				MenuController.GetInstance().currentView == UIViewType.IAP ||
				MenuController.GetInstance().currentView == UIViewType.NotEnoughCoins)) {
			return;
		}
		audio.clip = audioChing;
        // Clip lookup may give null; the sound is then skipped and the purchase still goes ahead.
        if(audio.clip != null) {
            audio.Play();
        }
		
		
		purchaseItem();
	}
	
	void purchaseItem() {
		FlurryController.LogEvent("@ " + iapType + " " + (iapType == IAPType.Package ? packageName : string.Empty) + " from " + GameController.GetInstance().currentGameState);
		// The four free types share one case; every other type, Pack1–Pack5 and Package, goes to
		// the store.
		switch(iapType) {
		case IAPType.Free:
		case IAPType.FreeCoinsFromStore:
		case IAPType.FreeCoinsFromCharStore:
		case IAPType.FreeCoinsFromTitle:
			MunerisController.GetInstance().ShowOffers();
			break;
		default:
			PurchaseController.PurchaseInAppProduct(getPackageString());
			break;
		}
	}
	
	string getPackageString() {
		switch(iapType) {
		case IAPType.Pack1:
			return "coins1";
		case IAPType.Pack2:
			return "coins2";
		case IAPType.Pack3:
			return "coins3";
		case IAPType.Pack4:
			return "coins4";
		case IAPType.Pack5:
			return "coins5";
		case IAPType.Package:
			return packageName;
		}
		
		// Reached only by the free types, which purchaseItem sends to offers instead.
		return string.Empty;
	}
}
