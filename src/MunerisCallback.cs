/*
 * Receives SDK callbacks for takeovers, text messages, banner ads and store queries, and passes
 * them on to game controllers. The takeover callbacks set or clear the ad-showing flag on the
 * shared controller. A takeover that ends with the "continue" event also resumes the game. A
 * banner load swaps in the new view and asks the controller to check it. A package query fills a
 * static table from package ID to price and then fires a static action, which price labels
 * subscribe to.
 */
using Muneris.VirtualStore;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Muneris;
using Muneris.BannerAd;
using System;

public class MunerisCallback : IMunerisCallback, Muneris.AppEvent.IAppEventCallback, IBannerAdCallback, ITextMessageCallback, Muneris.Takeover.ITakeoverCallback, IVirtualStoreCallback {

	public static Action onPriceUpdated;
	public static BannerAdView bannerAdView;

	#region Takeover
	public void OnTakeoverRequestStart(Muneris.Takeover.TakeoverEvent takeoverEvent)
	{
	}
	
	public void OnTakeoverLoaded(Muneris.Takeover.TakeoverEvent takeoverEvent)
	{
		Debug.Log("OnTakeoverLoaded");
		// The flag stays true until a dismiss, fail or request-end callback clears it.
		MunerisController.GetInstance().isShowingAD = true;
		
	}
	
	public void OnTakeoverDismiss(Muneris.Takeover.TakeoverEvent takeoverEvent) {
		MunerisController.GetInstance().isShowingAD = false;
	}
	
	public void OnTakeoverFail(Muneris.Takeover.TakeoverEvent takeoverEvent, Muneris.Takeover.TakeoverException exception)
	{
		MunerisController.GetInstance().isShowingAD = false;
		LogController.Log ("OnTakeoverFail: \n " + exception.Message + "\n" + exception.Source + "\n" + exception.StackTrace);
	}
	
	public void OnTakeoveRequestEnd(Muneris.Takeover.TakeoverEvent takeoverEvent)
	{
		Debug.Log("OnTakeoveRequestEnd");
		MunerisController.GetInstance().isShowingAD = false;
		// Only this event resumes play; any other event only clears the flag.
		if(takeoverEvent.Event == "continue") {
			Debug.Log("OnTakeoveRequestEnd: Continue");
			GameController.GetInstance().continueGame();
		}
	}
	#endregion
	
	
	#region AppEvent
	public void OnEvent(string eventName, Hashtable args) {
		
	}
	#endregion

	#region Text
	public void OnTextMessageReceive(TextMessage textMessage) {
		MenuController.ShowPopUP(textMessage.GetText("<o>  <o>"));
	}
	#endregion
	
	#region BannerAd
	public void OnBannerAdInit(BannerAdEvent bannerAdEvent) {}
	
	public void OnBannerAdLoad(BannerAdEvent bannerAdEvent, BannerAdResponse bannerAdResponse) {
		Debug.Log ("OnBannerAdLoad");

		// Removes the previous view first, so the static field holds only the latest banner.
		if (bannerAdView != null) {
			bannerAdView.Remove();
		}
		
		bannerAdView = bannerAdResponse.BannerAdView;

		MunerisController.GetInstance().CheckBannerAd();
	}
	
	public void OnBannerAdDismiss(BannerAdEvent bannerAdEvent) {}
	
	public void OnBannerAdFail(BannerAdEvent bannerAdEvent, BannerAdException e) {}
	#endregion

	#region VirtualStore
	public void OnProductsQuery(List<Product> products, VirtualStoreException exception) {
	}
	
	/// <summary>
	/// Shared static table from package ID to localized price string; a query adds or overwrites
	/// entries, so packages missing from a later query keep their earlier price.
	/// </summary>
	public static Dictionary<string, string> iapPackagePriceDict = new Dictionary<string, string> ();

	public void OnProductPackagesQuery(List<ProductPackage> productPackages, VirtualStoreException exception)
	{
		if ( exception != null )
		{
			Debug.Log("exception " + exception.Message);
			return;
		}
		Debug.Log("OnProductPackagesQuery");
		foreach(ProductPackage pp in productPackages) {
			Debug.Log("Log: " + pp.Name + " " + pp.Price + " appstore info: " + (pp.AppStoreInfo != null));
			// Packages without store info or a local price are skipped, and any entry they already
			// have stays in place.
			if (pp.AppStoreInfo != null && pp.AppStoreInfo.LocalPriceWithCurrency != null) {
				Debug.Log ("Local Price = " + pp.AppStoreInfo.LocalPriceWithCurrency);

				if (iapPackagePriceDict.ContainsKey(pp.PackageId)) {
					iapPackagePriceDict [pp.PackageId] = pp.AppStoreInfo.LocalPriceWithCurrency;
				} else {
					iapPackagePriceDict.Add(pp.PackageId, pp.AppStoreInfo.LocalPriceWithCurrency);
				}

			} 
		}

		// Fires after every query that succeeds, even if no price changed, so each listener
		// rereads the table; a query that fails returns above and fires nothing.
		if (onPriceUpdated != null) {
			onPriceUpdated ();
		}

	}
	#endregion
}
