/*
 * Receives every kind of Muneris SDK notification named in its interface list and turns each into
 * a log entry without keeping state. Each handler passes a colour name, its own MethodBase
 * obtained through reflection, and its arguments to Log. Log maps the colour name to a hex code,
 * writes a one-line summary to the Unity console and sends a multi-line coloured block to
 * LogController, with hashtables rendered as JSON. OnEvent first adds the event name into the
 * table it receives, and OnNewVersionAvailable also calls GoToAppStore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Muneris;
using Muneris.AppEvent;
using Muneris.AppState;
using Muneris.AppVersionCheck;
using Muneris.BannerAd;
using Muneris.CrashReport;
using Muneris.Facebook;
using Muneris.PushNotification;
using Muneris.Takeover;
using Muneris.VirtualStore;

using UnityEngine;

public class MunerisLogCallback : IAppEventCallback, IAppStateCallback, IAppVersionCheckCallback, IBannerAdCallback, IMunerisCallback,
	ITextMessageCallback, IUntypedMessagecallback, ICrashReportCallback, IFacebookApiCallback,
	IFacebookDialogCallback, IFacebookSessionCallback, IPushMessageCallback, IPushNotificationCallback, ITakeoverCallback,
	IProductMessageCallback, IPurchaseStatusCallback, IVirtualStoreCallback
{

	/// <summary>
	/// The list is turned into an array, and that array plus the exception become the two logged
	/// parameters; a null list throws before Log runs.
	/// </summary>
	public void OnProductsQuery(List<Product> products, VirtualStoreException exception)
	{
		Log("yellow",MethodBase.GetCurrentMethod(), products.ToArray(), exception);
	}

	public void OnProductPackagesQuery(List<ProductPackage> productPackages, VirtualStoreException exception)
	{
		Log("yellow", MethodBase.GetCurrentMethod(), productPackages.ToArray(), exception);
	}



	public void OnBannerAdInit(BannerAdEvent bannerAdEvent)
	{
		Log("brown",MethodBase.GetCurrentMethod(), bannerAdEvent);
	}

	public void OnBannerAdLoad(BannerAdEvent bannerAdEvent, BannerAdResponse bannerAdResponse)
	{
		Log("brown", MethodBase.GetCurrentMethod(), bannerAdEvent, bannerAdResponse);
	}

	public void OnBannerAdDismiss(BannerAdEvent bannerAdEvent)
	{
		Log("brown", MethodBase.GetCurrentMethod(), bannerAdEvent);
	}

	public void OnBannerAdFail(BannerAdEvent bannerAdEvent, BannerAdException e)
	{
		Log("brown",MethodBase.GetCurrentMethod(), bannerAdEvent, e);
	}



	/// <summary>
	/// Besides logging, it calls GoToAppStore on the notice it receives.
	/// </summary>
	public void OnNewVersionAvailable(NewAppVersion newAppVersion)
	{
		Log("red", MethodBase.GetCurrentMethod());
		newAppVersion.GoToAppStore();
	}



	public void OnPushMessageReceive(PushMessage pushMessage)
	{
		Log("yellow", MethodBase.GetCurrentMethod(), pushMessage);
	}



	public void OnUntypedMessageReceive(Message message)
	{
		Log("olive", MethodBase.GetCurrentMethod(), message);
	}

	public void OnTextMessageReceive(TextMessage textMessage)
	{
		Log("olive", MethodBase.GetCurrentMethod(), textMessage);
	}


	public void OnGooglePushRegister(string registrationId, GooglePushRegistrationException e)
	{
		Log("white", MethodBase.GetCurrentMethod(), registrationId, e);
	}

	public void OnGooglePushUnregister(string registrationId, GooglePushRegistrationException e)
	{
		Log("white",MethodBase.GetCurrentMethod(), registrationId, e);
	}
	public void OnApplePushRegister(string registrationId, ApplePushRegistrationException e)
	{
		Log("white", MethodBase.GetCurrentMethod(), registrationId, e);
	}



	public void OnPreviousSessionCrash()
	{
		Log("yellow", MethodBase.GetCurrentMethod());
	}

	public void OnPreviousCrashDetect()
	{
		Log("yellow", MethodBase.GetCurrentMethod());
	}



	public void OnAppStateBackup(string owner, AppStateBackupException exception)
	{
		Log("white", MethodBase.GetCurrentMethod(), owner, exception);
	}

	public void OnAppStateRestore(string owner, AppStateRestoreException exception)
	{
		Log("white", MethodBase.GetCurrentMethod(), owner, exception);
	}

	public void OnAppStateConflict(string owner, AppStateConflict appStateConflict)
	{
		Log("white", MethodBase.GetCurrentMethod(), owner, appStateConflict);
	}
	


	public void OnProductMessageReceive(ProductMessage productMessage)
	{
		Log("green", MethodBase.GetCurrentMethod(), productMessage);

	}

	/// <summary>
	/// Adds the name into the caller's own table so it appears in the JSON; Hashtable.Add throws
	/// ArgumentException if the key "(event name)" already exists, and a null table throws before
	/// logging.
	/// </summary>
	public void OnEvent(string eventName, Hashtable args)
	{
		args.Add("(event name)",eventName);
		Log("green", MethodBase.GetCurrentMethod(), args);
	}

	public void OnProductPackagePurchase(ProductPackage productPackage, VirtualStoreException
		exception)
	{
			
		Log("green", MethodBase.GetCurrentMethod(), productPackage, exception);
	}

	public void OnProductPackageDefer(ProductPackage productPackage, VirtualStoreException
		exception)
	{
		Log("green", MethodBase.GetCurrentMethod(), productPackage, exception);
	}

	public void OnProductPackageRestore(List<ProductPackage> productPackages, VirtualStoreException
		exception)
	{
		Log("green", MethodBase.GetCurrentMethod(), productPackages, exception);
	}

	public void OnProductPurchaseComplete(ProductPackage productPackage)
	{
		Log("green", MethodBase.GetCurrentMethod(), productPackage);
	}

	public void OnProductPurchaseFail(ProductPackage productPackage, VirtualStoreException
		e)
	{
		Log("green", MethodBase.GetCurrentMethod(), productPackage, e);
	}

	public void OnProductPurchaseCancel(ProductPackage productPackage)
	{
		Log("green", MethodBase.GetCurrentMethod(), productPackage);
	}

	public void OnProductRestoreComplete(ArrayList productPackages)
	{
		Log("green", MethodBase.GetCurrentMethod(), productPackages);
	}

	public void OnProductRestoreFail(VirtualStoreException e)
	{
		Log("green", MethodBase.GetCurrentMethod(), e);
	}



	public void OnFacebookLogin(FacebookSessionException exception)
	{
		Log("red", MethodBase.GetCurrentMethod(), exception);
	}

	public void OnFacebookLogout(FacebookSessionException exception)
	{
		Log("red", MethodBase.GetCurrentMethod(), exception);
	}

	
	public void OnFacebookDialogRespond(Hashtable response, Hashtable cargo, FacebookDialogException exception)
	{
		Log("red", MethodBase.GetCurrentMethod(), response, cargo);
	}

	

	public void OnFacebookApiRespond(Hashtable graphObject, Hashtable cargo, FacebookApiException exception)
	{
		Log("red", MethodBase.GetCurrentMethod(), graphObject, cargo);
	}



	public void OnTakeoverRequestStart(TakeoverEvent takeoverEvent)
	{
		Log("red", MethodBase.GetCurrentMethod(), takeoverEvent);
	}

	public void OnTakeoverLoaded(TakeoverEvent takeoverEvent)
	{
		Log("red", MethodBase.GetCurrentMethod(), takeoverEvent);
	}

	public void OnTakeoverDismiss(TakeoverEvent takeoverEvent)
	{
		Log("red", MethodBase.GetCurrentMethod(), takeoverEvent);
	}

	public void OnTakeoverFail(TakeoverEvent takeoverEvent, TakeoverException
		munerisException)
	{
		// Only the message text is logged, so its logged type is String, and a null exception
		// throws here.
		Log("red", MethodBase.GetCurrentMethod(), takeoverEvent, munerisException.Message);
	}

	public void OnTakeoveRequestEnd(TakeoverEvent takeoverEvent)
	{
		Log("red", MethodBase.GetCurrentMethod(), takeoverEvent);
	}

	
	
	/// <summary>
	/// Colour names select the hex code used in the LogController markup; parameters may be any
	/// objects, including null.
	/// </summary>
	void Log(string color,MethodBase method, params object[] parameters)
	{

		// Names other than the five handled, including "yellow", keep this default.
		String colorC = "FFFF00";
		if (color == "red")
			colorC = "FF0000";
		else if (color == "green")
			colorC = "00FF00";
		else if (color == "white")
			colorC = "FFFFFF";
		else if (color == "olive")
			colorC = "99FF00";
		else if (color == "brown")
			colorC = "999900";


        // Plain console line built from the raw parameters, without the type names and JSON.
        Debug.Log(string.Format("color {0} method {1} params{2}", color, method.Name, String.Join(", ", parameters)));

		// Each parameter becomes one line: null gives "null", a Hashtable gives its JSON, and
		// anything else gives its ToString with its type name. For example, "abc" yields
		// "paramType:String value:abc".
		var paramString = from p in parameters
				select (p == null) ? "null": string.Format("paramType:{0} value:{1}", p.GetType().Name, (p is Hashtable ? 
                MiniJsonExtensions.toJson(p as Hashtable) :p.ToString()));
		// {2} puts colorC into bracketed colour markup around the method name, and each entry of
		// paramString goes on its own line.
		LogController.Log(string.Format("*************[999999]\n [LogCallback] \n method:[-][{2}]{0}[-][999999] " +
			"\n parameters:[-]{1}[999999] \n[-]*************",
				method.Name, String.Join("\n", paramString.ToArray()),colorC));

	}
}
