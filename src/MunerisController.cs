/*
 * A persistent singleton MonoBehaviour that connects game events to the Muneris SDK. It reports
 * named app events that trigger ads, offers, videos, featured and promo takeovers, shows or hides
 * a banner, starts purchases and queries product packages. Awake subscribes it to GameController,
 * MenuController, UIViewComponent and PPAController events, and OnDestroy unsubscribes it.
 * OnGameStateChanged decides promos, featured shows and banner visibility for each state. Events
 * queued through Report sit in two lists that the reportEvents coroutine drains once a UI
 * transition clears the hold flag; pausing or quitting turns the per-frame waits off so the queue
 * empties at once.
 */
using Muneris.Takeover;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Muneris.VirtualStore;
using Muneris.PushNotification;

public class MunerisController : MonoBehaviour
{

    /// <summary>
    /// Gates offers, customer support, more apps, both videos, featured and RequestPurchase through
    /// GetInstance().enabled; banner, promo and queued reports don't read it.
    /// </summary>
    public bool enabled = true;
    /// <summary>
    /// A promo is reported on every promoFrequency-th attempt: with 3, attempts 3, 6 and 9 report
    /// and the rest don't. Zero must be avoided, since promoCount % 0 throws DivideByZeroException.
    /// </summary>
    public int promoFrequency = 3;
    static MunerisController _instance;
    /// <summary>
    /// Queues filled by the two Report overloads and drained by reportEvents from the end, so the
    /// newest entry goes out first.
    /// </summary>
    private ArrayList appEvents = new ArrayList();
    private ArrayList appEventParams = new ArrayList();
    /// <summary>
    /// Within this class it is only ever cleared, when the app pauses.
    /// </summary>
    public bool isShowingAD;
    /// <summary>
    /// init must run before Awake passes this to Muneris.AddCallback, otherwise null would be
    /// registered.
    /// </summary>
    MunerisCallback _callback;
    /// <summary>
    /// While false, AttemptShowPromo neither reports nor advances promoCount.
    /// </summary>
    public bool showPromo = false;
    public bool debug_freeCoinVideo;
    public bool debug_continueVideo;

    int promoCount;
    private bool reportEventsRunning = false;

    /// <summary>
    /// Starts true and is set true again on every game state change; only a finished UI transition
    /// clears it, and while it is true (and waits are on) queued reports stay put.
    /// </summary>
    bool reportEventsOnHold = true;
    /// <summary>
    /// Last state received from OnGameStateChanged; it holds the enum's default value until the
    /// first change.
    /// </summary>
    GameController.gameState currentGameState;
    /// <summary>
    /// Seeded from PlayerData.totalGames at game init, then incremented on each return to title
    /// from pause or game over.
    /// </summary>
    int sf = 0;
    /// <summary>
    /// Featured is shown when this is even before incrementing, i.e. on the 1st, 3rd, 5th game
    /// over.
    /// </summary>
    int gameOverCount;

    /// <summary>
    /// True in normal play; pause and quit set it false so reportEvents skips every wait, and the
    /// end of a drain sets it back to true.
    /// </summary>
    bool reportEventsWaitFrames = true;

    public static System.Action OnPurchaseBegan;
    public static System.Action OnPurchaseFinished;

    /// <summary>
    /// Still returns _instance after logging, so callers get null until init has run.
    /// </summary>
    public static MunerisController GetInstance()
    {
        if (_instance == null)
        {
            Debug.LogError("MunerisController not yet initialized");
        }
        return _instance;
    }

    /// <summary>
    /// FindObjectsOfType counts this object too, so more than one means an instance already exists;
    /// the newcomer is destroyed before it subscribes, keeping the first. Its OnDestroy still runs,
    /// but removing handlers it never added leaves the events unchanged.
    /// </summary>
    void Awake()
    {
        Debug.Log("MunerisController");
        if (FindObjectsOfType(typeof(MunerisController)).Length > 1)
        {
            Debug.LogWarning("More than 1 MunerisController?");
            DestroyImmediate(gameObject);
            return;
        }
        addListeners();
        init();

        DontDestroyOnLoad(gameObject);

        Muneris.Muneris.AddCallback(_callback, new string[] { });
        Takeovers.ShowBuiltinUI = true;
        StartCoroutine(ShowFeaturedDelayed());
        // ShowBannerAd works through MunerisCallback.bannerAdView and only falls back to reporting
        // "banners" while that view is null.
        Muneris.BannerAd.BannerAds.RegisterBannerAd("banners", Muneris.BannerAd.BannerSize.Size320x50);
        Debug.Log("Push " + PushNotification.GooglePushNotificationRegistrationId);

    }

    void OnDestroy()
    {
        removeListeners();
    }

    /// <summary>
    /// Until this sets _instance, GetInstance returns null.
    /// </summary>
    void init()
    {
        Debug.Log("Init");
        _callback = new MunerisCallback();
        _instance = this;
    }

    /// <summary>
    /// Menu-like states show the banner; any other state hides it, except while NotEnoughCoins is
    /// the current view, whose banner OnViewAdded and OnViewRemoved control.
    /// </summary>
    public void CheckBannerAd()
    {
        if (GameController.GetCurrentGameState() == GameController.gameState.options
            || GameController.GetCurrentGameState() == GameController.gameState.stats
            || GameController.GetCurrentGameState() == GameController.gameState.missions
            || GameController.GetCurrentGameState() == GameController.gameState.missionReport
            || GameController.GetCurrentGameState() == GameController.gameState.notEnoughCoins
            || GameController.GetCurrentGameState() == GameController.gameState.pauseMenu
            || GameController.GetCurrentGameState() == GameController.gameState.gameOver)
        {
            ShowBannerAd(true);
        }
        else if (MenuController.GetInstance().currentView != UIViewType.NotEnoughCoins)
        {
            ShowBannerAd(false);
        }
    }

    /// <summary>
    /// Without a banner view it reports the "banners" app event and returns, so that call's show or
    /// hide request is not applied.
    /// </summary>
    public void ShowBannerAd(bool isShow)
    {
        Debug.Log("ShowBannerAd " + isShow);
        if (MunerisCallback.bannerAdView == null)
        {
            Muneris.AppEvent.AppEvents.Report("banners");
            return;
        }
        if (isShow)
        {
            MunerisCallback.bannerAdView.Show(Muneris.NativeUIView.UIPosition.BOTTOM_CENTER);
        }
        else
        {
            MunerisCallback.bannerAdView.Hide();
        }
    }

    public void ShowOffers()
    {
        Debug.Log("Show offers");
        if (GetInstance().enabled)
            Muneris.AppEvent.AppEvents.Report("offers");
    }

    public void ShowCustomerSupport()
    {
        if (GetInstance().enabled)
            Muneris.AppEvent.AppEvents.Report("customersupport");
    }

    public void ShowMoreApps()
    {
        if (GetInstance().enabled)
            Muneris.AppEvent.AppEvents.Report("moreapps");
    }

    /// <summary>
    /// True only when an availability record exists and its count is above zero; HasFreeCoinVideo
    /// and HasContinueVideo apply the same test to their own names.
    /// </summary>
    public bool HasOffers()
    {
        return Takeovers.CheckAvailability("offers") != null && Takeovers.CheckAvailability("offers").AvailableCount.Value > 0;
    }

    /// <summary>
    /// "has_feature" is checked first and, when present, decides alone: has_feature 0 with
    /// has_featured 1 gives false. Convert.ToInt32 accepts numbers or numeric strings and throws
    /// FormatException on other text.
    /// </summary>
    public bool HasFeature()
    {
        Hashtable cargo = Muneris.Muneris.GetCargo();

        if (cargo["has_feature"] != null)
        {
            return System.Convert.ToInt32(cargo["has_feature"]) == 1;

        }
        else if (cargo["has_featured"]!=null)
        {
            return System.Convert.ToInt32(cargo["has_featured"]) == 1;
        }

        return false;
    }

    public bool HasFreeCoinVideo()
    {
        return Takeovers.CheckAvailability("offer_video") != null && Takeovers.CheckAvailability("offer_video").AvailableCount.Value > 0;
    }

    public void ShowFreeCoinVideo()
    {
        Debug.Log("ShowFreeCoinVideo");

        if (GetInstance().enabled)
            Muneris.AppEvent.AppEvents.Report("offer_video");
    }

    public bool HasContinueVideo()
    {
        return Takeovers.CheckAvailability("continue") != null && Takeovers.CheckAvailability("continue").AvailableCount.Value > 0;
    }

    public void ShowContinueVideo()
    {
        Debug.Log("ShowFreeCoinVideo");
        if (GetInstance().enabled)
            Muneris.AppEvent.AppEvents.Report("continue");
    }

    public void ShowFeatured()
    {
        Debug.Log("ShowFeatured");
        if (GetInstance().enabled)
            Muneris.AppEvent.AppEvents.Report("featured");
    }

    /// <summary>
    /// With promoFrequency 3 and showPromo on, the third, sixth and ninth eligible state changes
    /// report ev.
    /// </summary>
    void AttemptShowPromo(string ev)
    {
        if (showPromo)
        {
            promoCount++;
            if (promoCount % promoFrequency == 0)
                Muneris.AppEvent.AppEvents.Report(ev);
        }
    }

    public void RequestPurchase(string packageName)
    {
        if (GetInstance().enabled)
        {
            VirtualStore.Purchase(packageName);
        }
    }

    public bool IsFacebookLoggedIn()
    {
        return Muneris.Facebook.Facebook.IsLoggedIn();
    }

    /// <summary>
    /// Only queues the name; nothing reaches Muneris until reportEvents runs after a UI transition,
    /// a pause or a quit.
    /// </summary>
    public void Report(string name)
    {
        appEvents.Add(name);
    }

    public void Report(string name, Hashtable param)
    {
        /* hashtable is passed by reference */
         AppEventParams ev = new AppEventParams();
         ev.name = name;
         ev.param = param;

         appEventParams.Add(ev);        
    }

    /// <summary>
    /// The guard makes extra starts end at once, so onUITransFinished may start this repeatedly
    /// while at most one drain proceeds. The first wait is a fixed-update wait even when frame
    /// waits are off.
    /// </summary>
    IEnumerator reportEvents()
    {
        if (!reportEventsRunning)
        {
            reportEventsRunning = true;
            yield return new WaitForFixedUpdate();

            // Items come off the end: Report("a") then Report("b") sends b before a.
            while (appEvents.Count > 0)
            {
                /* hold report when transition stuff */
                while ((currentGameState == GameController.gameState.title || currentGameState == GameController.gameState.opening
                    || currentGameState == GameController.gameState.playing 
                    || currentGameState==GameController.gameState.characterStore
                    || currentGameState==GameController.gameState.askForContinue
                    || MenuController.GetInstance().ContainsView(UIViewType.MissionClear))
                        && reportEventsWaitFrames)
                {
                    yield return null;
                }

                // Then waits for a UI transition to clear the hold raised by the last state
                // change.
                while (reportEventsOnHold && reportEventsWaitFrames)
                {
                    yield return null;
                }

                /* report */
                LogController.Log("Reporting app event: " + (appEvents[appEvents.Count - 1] as string));
                Muneris.AppEvent.AppEvents.Report(appEvents[appEvents.Count - 1] as string);
                appEvents.RemoveAt(appEvents.Count - 1);
                // With waits on, at most one event is sent per frame.
                if(reportEventsWaitFrames)
                yield return null;
            }


            // Parameterised events go only after the plain queue is empty; plain names queued
            // during this loop wait for the next run.
            while (appEventParams.Count > 0)
            {
                while ((currentGameState == GameController.gameState.title || currentGameState == GameController.gameState.opening
                    || currentGameState == GameController.gameState.playing
                    || currentGameState == GameController.gameState.characterStore
                    || currentGameState == GameController.gameState.askForContinue
                    || MenuController.GetInstance().ContainsView(UIViewType.MissionClear)) 
                    && reportEventsWaitFrames)
                {
                    yield return null;
                }

                while (reportEventsOnHold && reportEventsWaitFrames)
                {
                    yield return null;
                }

                LogController.Log("Reporting app event: " + ((appEventParams[appEventParams.Count - 1] as AppEventParams).name));
                Muneris.AppEvent.AppEvents.Report((appEventParams[appEventParams.Count - 1] as AppEventParams).name, (appEventParams[appEventParams.Count - 1] as AppEventParams).param);
                appEventParams.RemoveAt(appEventParams.Count - 1);
                
                if(reportEventsWaitFrames)
                yield return null;
            }

            // Restores waiting for later runs and lets the next start proceed past the guard.
            reportEventsWaitFrames = true;
            reportEventsRunning = false;


        }
    }
    
    /// <summary>
    /// Every change raises the hold, so queued reports wait for the next UI transition. Promos are
    /// unaffected by enabled, while ShowFeatured checks it.
    /// </summary>
    void OnGameStateChanged(GameController.gameState lastgameState, GameController.gameState gameState)
    {
        currentGameState = gameState;
        reportEventsOnHold = true;
        if (gameState == GameController.gameState.missionReport)
        {
            AttemptShowPromo("promo4");
        }
        else if (gameState == GameController.gameState.store)
        {
            AttemptShowPromo("promo1");
        }
        else if (gameState == GameController.gameState.characterStore)
        {
            // characterStore entered from store gives promo5; entering it from any other state
            // gives promo2.
            if (lastgameState == GameController.gameState.store)
                AttemptShowPromo("promo5");
            else
                AttemptShowPromo("promo2");
        }
        else if (gameState == GameController.gameState.pauseMenu)
        {
            AttemptShowPromo("promo3");
        }else if(gameState==GameController.gameState.options)
        {
            
        }


        if (gameState == GameController.gameState.missions || gameState == GameController.gameState.stats)
        {
            ShowFeatured();
        }

        if (gameState == GameController.gameState.gameOver)
        {
            if (gameOverCount % 2 == 0)
                GetInstance().ShowFeatured();
            gameOverCount++;
        }

        if (gameState == GameController.gameState.title)
        {
            VirtualStore.QueryProductPackages(new ProductPackageQuery());
            VirtualStore.QueryProductPackages(new ProductPackageQuery());
        }

        if (gameState == GameController.gameState.title)
        {
            // Returning to title from pause or game over counts in sf and shows featured.
            if (lastgameState == GameController.gameState.pauseMenu || lastgameState == GameController.gameState.gameOver)
            {
                sf++;

                if (sf % 1 == 0)
                {
                    ShowFeatured();
                }
            }
        }

        // Runs last so the banner matches the new state after the other handling.
        CheckBannerAd();
    }
    /// <summary>
    /// Transitions into Title or Gameplay leave the hold in place.
    /// </summary>
    void onUITransFinished(UIViewType type)
    {
        if (type != UIViewType.Title && type != UIViewType.Gameplay)
        {
            reportEventsOnHold = false;
            StartCoroutine(reportEvents());
        }
    }

    void OnApplicationQuit()
    {
        reportEventsWaitFrames = false;
        if (!reportEventsRunning)
        {
            StartCoroutine(reportEvents());
        }
    }

    /// <summary>
    /// b is true when pausing; both pausing and resuming flush the queue without waits.
    /// </summary>
    void OnApplicationPause(bool b)
    {
        reportEventsWaitFrames = false ;
        if (!reportEventsRunning)
        {
            StartCoroutine(reportEvents());
        }
        if(b){
            isShowingAD = false;
        }
    }


    void OnViewAdded(UIViewType viewType)
    {
        if (viewType == UIViewType.NotEnoughCoins)
        {
            ShowBannerAd(true);
        }
    }

    void OnViewRemoved(UIViewType viewType)
    {
        if (viewType == UIViewType.NotEnoughCoins)
        {
            ShowBannerAd(false);
        }
    }

    /// <summary>
    /// Must stay in step with removeListeners so OnDestroy detaches every handler added here.
    /// </summary>
    void addListeners()
    {
        PPAController.OnPPACompleted += onPPACompleted;
        GameController.OnGameStateChanged += OnGameStateChanged;
        GameController.OnGameInit += onGameInit;
        UIViewComponent.OnTransitionFinished_on += onUITransFinished;
        MenuController.OnViewAdded += OnViewAdded;
        MenuController.OnViewRemoved += OnViewRemoved;
    }

    void removeListeners()
    {
        PPAController.OnPPACompleted -= onPPACompleted;
        GameController.OnGameStateChanged -= OnGameStateChanged;
        GameController.OnGameInit -= onGameInit;
        UIViewComponent.OnTransitionFinished_on -= onUITransFinished;
        MenuController.OnViewAdded -= OnViewAdded;
        MenuController.OnViewRemoved -= OnViewRemoved;
    }

    void onGameInit()
    {
        Debug.Log("Add Callback");
        sf = PlayerData.totalGames;

    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so a time scale of 0 delays this indefinitely.
    /// </summary>
    IEnumerator ShowFeaturedDelayed()
    {
        yield return new WaitForSeconds(1.5f);
        Muneris.AppEvent.AppEvents.Report("banners");
        ShowFeatured();
        VirtualStore.QueryProductPackages(new ProductPackageQuery());
        VirtualStore.QueryProductPackages(new ProductPackageQuery());
    }
    /// <summary>
    /// Sends three variants directly without queuing: "7" becomes "7", "PPA: 7" and "ppa7".
    /// </summary>
    void onPPACompleted(string number){
        Muneris.AppEvent.AppEvents.Report(number);
        Muneris.AppEvent.AppEvents.Report("PPA: "+number);
        Muneris.AppEvent.AppEvents.Report("ppa"+number);
    }

}
