/*
 * Keeps a table of UI values keyed by UIPropertyType and a list of open views, and broadcasts each
 * change through static events. Awake registers this component as the shared instance and hooks
 * game, purchase, player-data and settings events. Start seeds the properties from the game state,
 * announces the Title view and opens Update for a critical app update. Game events reach
 * changeProperty, which stores the value, raises OnPropertyChanged and can mirror it into the
 * watch list, while game-state changes become view changes and AddView, RemoveView and PopView
 * manage views as a stack.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;
using System.Linq;

public class MenuController : MonoBehaviour {
	/// <summary>
	/// Raised with the key and new value whenever addProperty or changeProperty stores a property;
	/// subscribers filter by key and cast the value themselves.
	/// </summary>
	public static Action<UIPropertyType,object> OnPropertyChanged;
	/// <summary>
	/// Raised with the old and new view when the game state changes, and once from Start as None to
	/// Title.
	/// </summary>
	public static Action<UIViewType,UIViewType> OnViewChanged;
	/// <summary>
	/// Raised only when AddView actually adds a type.
	/// </summary>
	public static Action<UIViewType> OnViewAdded;
	/// <summary>
	/// Raised by RemoveView and PopView only when a type was really removed.
	/// </summary>
	public static Action<UIViewType> OnViewRemoved;
	public static Action<UIViewType,bool> OnEnableView;
	public static Action<UIViewType,bool> OnViewTweeningFinish;

	/// <summary>
	/// When true, changeProperty also refreshes the matching entry in list_watch_properties;
	/// addProperty creates entries regardless.
	/// </summary>
	public bool watchProperties = false;

	public GameObject ui_POPUP = null;
	public bool _isPopUp = false;
	public UILabel uiLable_PopUp;
	
	public GameObject ui_UPDATE = null;
	
	public UIYesCancel ui_YESCANCEL=null;
	
	/// <summary>
	/// Tinted with color_avaliable or color_unavaliable by updateContinueInfo; left alone when
	/// unassigned.
	/// </summary>
	public UISlicedSprite uiss_continueBtn=null;
	public Color color_avaliable;
	public Color color_unavaliable;
	/// <summary>
	/// Handed to GameController.setContinueIAPBtn when no continue is available.
	/// </summary>
	public IAPBtn iapBtn = null;
	
	/// <summary>
	/// Set by the most recent Awake; the static popup and dialog methods dereference it directly,
	/// so they need a MenuController to have woken first.
	/// </summary>
	static MenuController _instance;
	/// <summary>
	/// Current value of every UI property; values are boxed, so a reader must cast to the type
	/// named in the key, e.g. bool for bool_StarTop.
	/// </summary>
	Dictionary<UIPropertyType,object> _dict_properties = new Dictionary<UIPropertyType, object> ();

	/// <summary>
	/// Name and value strings mirrored for inspection, one entry per key added through addProperty.
	/// </summary>
	public List<UIPropertyWatch> list_watch_properties = new List<UIPropertyWatch>();

	public string gemSpriteName = "UI_coin_l2";
	public string coinSpriteName = "UI_coin_l";
	
	/// <summary>
	/// Returns null after logging an error for a key that was never added, so callers that cast the
	/// result must run after Start has seeded it.
	/// </summary>
	public object GetProperty(UIPropertyType type){
		if (!_dict_properties.ContainsKey(type)){
			Debug.LogError("MenuController does not contain property: " + type.ToString());
			return null;
		}
		return _dict_properties[type];
	}

	/// <summary>
	/// View mapped from the latest game state; the Title default covers the time before any state
	/// change.
	/// </summary>
	public UIViewType currentView = UIViewType.Title;
	/// <summary>
	/// Open views in the order added; AddView refuses duplicates, so each type appears at most
	/// once, and the last element is the top view.
	/// </summary>
	public List<UIViewType> ownedViews = new List<UIViewType>();
	
	/// <summary>
	/// Logs a warning and returns null when no MenuController has woken yet.
	/// </summary>
	public static MenuController GetInstance(){
		if (_instance==null){
			Debug.LogWarning("MenuController uninitialized");
		}
		return _instance;
	}
	
	/// <summary>
	/// Listeners are attached here, before Start seeds the table; a value pushed in between goes
	/// through changeProperty, which adds the key, and Start's later addProperty for that key only
	/// warns and keeps the pushed value.
	/// </summary>
	void Awake(){
		_instance = this;
		init();
	}

	/// <summary>
	/// Unsubscribes from every static event so the destroyed component receives no further
	/// callbacks.
	/// </summary>
	void OnDestroy(){
		removeListeners();
	}
	
	public void init(){
		addListeners();
	}
	
	void Start () {
		// comboBonusRequirement is read at index 1, so that array needs at least two entries here.
		addProperty(UIPropertyType.float_CoinComboBonusRequirement, (float)GameController.GetInstance().comboBonusRequirement[1]);
		addProperty(UIPropertyType.float_CoinsToNextStarSegment, 0f);
		// D4 and D8 pad with zeros, e.g. 57 coins becomes 0057 and a score of 1234 becomes
		// 00001234; longer numbers keep all their digits.
		addProperty(UIPropertyType.string_Coins, GameController.GetInstance().currentCoins.ToString("D4"));
		addProperty(UIPropertyType.string_Score, GameController.GetInstance().currentScore.ToString("D8"));
		addProperty(UIPropertyType.int_Score, GameController.GetInstance().currentScore);
		addProperty(UIPropertyType.string_TopScore, PlayerData.highestScore.ToString());
		addProperty(UIPropertyType.int_TopScore, PlayerData.highestScore);
		addProperty(UIPropertyType.string_Multiplier, "x" + GameController.GetInstance().AchievedMissionsCount.ToString());
		addProperty(UIPropertyType.int_Distance, 0);
		addProperty(UIPropertyType.string_HealthHelm, "0");
		addProperty(UIPropertyType.string_HealthShield, "0");
		addProperty(UIPropertyType.string_HealthBoots, "0");
		addProperty(UIPropertyType.bool_StarTop, false);
		addProperty(UIPropertyType.bool_StarCentre, false);
		addProperty(UIPropertyType.bool_StarBottom, false);
		addProperty(UIPropertyType.bool_Boost1000Button, false);
		addProperty(UIPropertyType.bool_Boost2500Button, false);
		addProperty(UIPropertyType.bool_ResurrectButton, false);
		addProperty(UIPropertyType.string_ContinuePrice, string.Empty);
		addProperty(UIPropertyType.int_OwnedCoins, PlayerData.currency);
		addProperty(UIPropertyType.bool_HasContinues, false);
		addProperty(UIPropertyType.bool_HasGameCentre, false);
		addProperty(UIPropertyType.bool_HasMunerisOffers, MunerisController.GetInstance().HasOffers());
		addProperty(UIPropertyType.bool_HasFreeCoin, MunerisController.GetInstance().HasOffers() || MunerisController.GetInstance().HasFreeCoinVideo());
		addProperty(UIPropertyType.bool_hasFreeCoinVideo, MunerisController.GetInstance().HasFreeCoinVideo());
		// Given the same answers from HasFreeCoinVideo and HasFeature, exactly one of these four
		// combination flags is true; e.g. video true and feature false sets only
		// bool_hasFreeCoinOnly.
		addProperty(UIPropertyType.bool_hasFreeCoinOnly, MunerisController.GetInstance().HasFreeCoinVideo()&&!MunerisController.GetInstance().HasFeature());
		addProperty(UIPropertyType.bool_hasFeatureOnly, !MunerisController.GetInstance().HasFreeCoinVideo() && MunerisController.GetInstance().HasFeature());
		addProperty(UIPropertyType.bool_hasNoFeatureAndNoFreeCoin, !MunerisController.GetInstance().HasFreeCoinVideo() && !MunerisController.GetInstance().HasFeature());
		addProperty(UIPropertyType.bool_hasFeatureAndFreeCoin, MunerisController.GetInstance().HasFreeCoinVideo() && MunerisController.GetInstance().HasFeature());
		addProperty(UIPropertyType.bool_hasFeature, MunerisController.GetInstance().HasFeature());
		addProperty(UIPropertyType.bool_RestartingGame, false);
		addProperty(UIPropertyType.int_OwnedGems, PlayerData.gems);
		addProperty(UIPropertyType.int_UtilsAhead1000, PlayerData.utilsAhead1000);
		addProperty(UIPropertyType.int_UtilsAhead2500, PlayerData.utilsAhead2500);
		addProperty(UIPropertyType.int_UtilsResurrect, PlayerData.utilsResurrect);
		addProperty(UIPropertyType.bool_ContinueUseGems, GameController.GetInstance().continueCurrencyType!=CurrencyType.Coin);
		addProperty(UIPropertyType.int_ContinuePrice, GameController.GetInstance().getContinuePrice());
		addProperty(UIPropertyType.bool_hasGooglePlay, GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().canGooglePlayServices);
		addProperty(UIPropertyType.bool_hasFacebook, GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().hasFacebook);
		addProperty(UIPropertyType.bool_hasGameCircle, GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().hasAmazonGameCircle);
		addProperty(UIPropertyType.int_energy, PlayerData.energy);
		addProperty(UIPropertyType.float_CurrentStamina, 0f);
		addProperty(UIPropertyType.float_TotalStamina, GlobalSettings.GetInstance().staminaPerGame);
		

		// Announced after all properties exist, so view listeners can read any key.
		if (OnViewChanged!=null){
			OnViewChanged(UIViewType.None, UIViewType.Title);
		}

		// A critical update pushes the Update view on top of the title.
		if (InitController.GetInstance().newAppVersion!=null && InitController.GetInstance().newAppVersion.IsCriticalUpdate){
			GetInstance().AddView(UIViewType.Update);
		}
	}
	
	void addListeners(){
		GameController.OnComboBonusRequirementChanged += HandleGameControllerOnComboBonusRequirementChanged;
		GameController.OnCoinsToNextStarSegmentChanged += HandleGameControllerOnCoinsToNextStarSegmentChanged;
		GameController.OnCoinsChanged += HandleGameControllerOnCoinsChanged;
		GameController.OnScoreChanged += HandleGameControllerOnScoreChanged;
		GameController.OnNewHighscore += HandleGameControllerOnNewHighscore;
		GameController.OnAchievedMissionsChanged += HandleGameControllerOnAchievedMissionsChanged;
		GameController.OnDistanceChanged += HandleGameControllerOnDistanceChanged;
		GameController.OnHealthHelmChanged += HandleGameControllerOnHealthHelmChanged;
		GameController.OnHealthShieldChanged += HandleGameControllerOnHealthShieldChanged;
		GameController.OnHealthBootsChanged += HandleGameControllerOnHealthBootsChanged;
		GameController.OnAhead1000Visible += HandleGameControllerOnAhead1000Visible;
		GameController.OnAhead2500Visible += HandleGameControllerOnAhead2500Visible;
		GameController.OnResurrectVisible += HandleGameControllerOnResurrectVisible;
		GameController.OnStarSegmentLevelChanged += HandleGameControllerOnStarSegmentLevelChanged;
		GameController.OnGameStateChanged += HandleGameControllerOnGameStateChanged;
		PurchaseController.OnPurchaseLoading += onPurchaseLoading;
		PurchaseController.OnPurchaseFinished += onPurchaseFinished;
		PurchaseController.OnPurchaseCancelled += onPurchaseCancelled;
		PurchaseController.OnPurchaseFailed += onPurchaseFailed;

		// While the continue prompt is shown, a change in coins or gems recomputes the continue
		// price, availability and button tint through updateContinueInfo.
		PlayerData.OnCurrencyChanged += _onCurrencyChanged = (obj) => {
			changeProperty(UIPropertyType.int_OwnedCoins,obj);
			if (GameController.GetInstance().currentGameState == GameController.gameState.askForContinue){
				updateContinueInfo();
			}
		};
		PlayerData.OnGemChanged += _onGemChanged = (obj) => {
			changeProperty(UIPropertyType.int_OwnedGems,obj);
			if (GameController.GetInstance().currentGameState == GameController.gameState.askForContinue){
				updateContinueInfo();
			}
		};
		PlayerData.OnUtilsAhead1000Changed += _onUtilsAhead1000Changed = (obj) => {
			changeProperty(UIPropertyType.int_UtilsAhead1000,obj);
		};
		PlayerData.OnUtilsAhead2500Changed += _onUtilsAhead2500Changed = (obj) => {
			changeProperty(UIPropertyType.int_UtilsAhead2500,obj);
		};
		PlayerData.OnUtilsResurrectChanged += _onUtilsResurrectChanged = (obj) => {
			changeProperty(UIPropertyType.int_UtilsResurrect,obj);
		};
		PlayerData.OnEnergyChanged += _onEnergyChanged = (obj) => {
			changeProperty(UIPropertyType.int_energy,obj);
		};
		GameController.OnStaminaChanged += _onStaminaChanged = (obj) => {
			changeProperty(UIPropertyType.float_CurrentStamina,obj);
		};
		GlobalSettings.StaminaPerGameChanged += _onStaminaPerGameChanged = (obj) => {
			changeProperty(UIPropertyType.float_TotalStamina, obj);
		};
	}
	
	/// <summary>
	/// Order matters: Pause is added before OnViewChanged fires, so listeners already see it owned,
	/// and removed only afterwards, once the change from Pause has been announced.
	/// </summary>
	void HandleGameControllerOnGameStateChanged (GameController.gameState oldState, GameController.gameState currentState)
	{
		currentView = getViewTypeFromState(currentState);
		if (currentState == GameController.gameState.pauseMenu){
			AddView(UIViewType.Pause);
		}

		if (OnViewChanged!=null){
			OnViewChanged(getViewTypeFromState(oldState), getViewTypeFromState(currentState));
		}
		
		if (oldState == GameController.gameState.pauseMenu){
			RemoveView(UIViewType.Pause);
		}
		if (currentState == GameController.gameState.askForContinue){
			updateContinueInfo();
		}
		// Offer flags are re-read only on entry to these four states; elsewhere they keep their
		// last values.
		if ((currentState == GameController.gameState.IAP) ||
		    (currentState == GameController.gameState.store) || 
		    (currentState == GameController.gameState.opening) ||
		    (currentState == GameController.gameState.characterStore)){
			changeProperty(UIPropertyType.bool_HasMunerisOffers, MunerisController.GetInstance().HasOffers());
			changeProperty(UIPropertyType.bool_HasFreeCoin, MunerisController.GetInstance().HasOffers() || MunerisController.GetInstance().HasFreeCoinVideo());
			changeProperty(UIPropertyType.bool_hasFreeCoinVideo, MunerisController.GetInstance().HasFreeCoinVideo());
			changeProperty(UIPropertyType.bool_hasFreeCoinOnly, MunerisController.GetInstance().HasFreeCoinVideo()&&!MunerisController.GetInstance().HasFeature());
			changeProperty(UIPropertyType.bool_hasFeatureOnly, !MunerisController.GetInstance().HasFreeCoinVideo() && MunerisController.GetInstance().HasFeature());
			changeProperty(UIPropertyType.bool_hasNoFeatureAndNoFreeCoin, !MunerisController.GetInstance().HasFreeCoinVideo() && !MunerisController.GetInstance().HasFeature());
			changeProperty(UIPropertyType.bool_hasFeatureAndFreeCoin, MunerisController.GetInstance().HasFreeCoinVideo() && MunerisController.GetInstance().HasFeature());
			changeProperty(UIPropertyType.bool_hasFeature, MunerisController.GetInstance().HasFeature());
		}

		// Refreshed on every state change, whatever the state.
		changeProperty(UIPropertyType.bool_RestartingGame, GameController.GetInstance().isRestartingGame);
	}

	/// <summary>
	/// Maps a game state to its view; title and startMenu share Title, while opening and any state
	/// not listed give None.
	/// </summary>
	UIViewType getViewTypeFromState(GameController.gameState state){
		switch (state){
		case GameController.gameState.askForContinue:
			return UIViewType.Continue;
		case GameController.gameState.characterStore:
			return UIViewType.CharacterStore;
		case GameController.gameState.dailyBonus:
			return UIViewType.DailyBonus;
		case GameController.gameState.facebookList:
			return UIViewType.Facebook;
		case GameController.gameState.gameOver:
			return UIViewType.GameOver;
		case GameController.gameState.IAP:
			return UIViewType.IAP;
		case GameController.gameState.leaderboard:
			return UIViewType.Leaderboard;
		case GameController.gameState.missionReport:
			return UIViewType.MissionReport;
		case GameController.gameState.missions:
			return UIViewType.Mission;
		case GameController.gameState.notEnoughCoins:
			return UIViewType.NotEnoughCoins;
		case GameController.gameState.opening:
			return UIViewType.None;
		case GameController.gameState.options:
			return UIViewType.Options;
		case GameController.gameState.pauseMenu:
			return UIViewType.Pause;
		case GameController.gameState.playing:
			return UIViewType.InGame;
		case GameController.gameState.title:
		case GameController.gameState.startMenu:
			return UIViewType.Title;
		case GameController.gameState.stats:
			return UIViewType.Stats;
		case GameController.gameState.store:
			return UIViewType.Store;
		case GameController.gameState.resumeCountDown:
			return UIViewType.Resume;
		case GameController.gameState.notEnoughGems:
			return UIViewType.NotEnoughGems;
		case GameController.gameState.featurePage:
			return UIViewType.FeaturePage;
		default:
			return UIViewType.None;
		}
	}
	
	void HandleGameControllerOnAchievedMissionsChanged (int obj)
	{
		// Reads currentMultiplier from GameController rather than the argument; e.g. a multiplier
		// of 3 shows x3.
		changeProperty(UIPropertyType.string_Multiplier, "x" + GameController.GetInstance().currentMultiplier.ToString());
	}
	
	void HandleGameControllerOnResurrectVisible (bool obj)
	{
		changeProperty(UIPropertyType.bool_ResurrectButton, obj);
	}
	
	void HandleGameControllerOnAhead2500Visible (bool obj)
	{
		changeProperty(UIPropertyType.bool_Boost2500Button, obj);
	}
	
	void HandleGameControllerOnAhead1000Visible (bool obj)
	{
		changeProperty(UIPropertyType.bool_Boost1000Button, obj);
	}
	
	void HandleGameControllerOnHealthBootsChanged (float obj)
	{
		// Negative health is shown as 0, e.g. -2.5 gives "0" and 3.5 gives "3.5".
		changeProperty(UIPropertyType.string_HealthBoots, obj >= 0 ? obj.ToString() : 0.ToString());
	}
	
	void HandleGameControllerOnHealthShieldChanged (float obj)
	{
		changeProperty(UIPropertyType.string_HealthShield, obj >= 0 ? obj.ToString() : 0.ToString());
	}
	
	void HandleGameControllerOnHealthHelmChanged (float obj)
	{
		changeProperty(UIPropertyType.string_HealthHelm, obj >= 0 ? obj.ToString() : 0.ToString());
	}
	
	void HandleGameControllerOnDistanceChanged (int obj)
	{
		changeProperty(UIPropertyType.int_Distance, obj);
	}
	
	/// <summary>
	/// Lights stars cumulatively by level: 0 lights none, 2 lights top and centre, 3 or more lights
	/// all three.
	/// </summary>
	void HandleGameControllerOnStarSegmentLevelChanged (int obj)
	{
		changeProperty(UIPropertyType.bool_StarTop, obj > 0);
		changeProperty(UIPropertyType.bool_StarCentre, obj > 1);
		changeProperty(UIPropertyType.bool_StarBottom, obj > 2);
	}
	
	void HandleGameControllerOnNewHighscore (int obj)
	{
		// Padded to four digits here, e.g. 87 becomes 0087.
		changeProperty(UIPropertyType.string_TopScore, obj.ToString("D4"));
		changeProperty(UIPropertyType.int_TopScore, obj);
	}
	
	void HandleGameControllerOnScoreChanged (int obj)
	{
		changeProperty(UIPropertyType.string_Score, obj.ToString("D8"));
		changeProperty(UIPropertyType.int_Score, obj);
	}
	
	void HandleGameControllerOnCoinsChanged (int obj)
	{
		changeProperty(UIPropertyType.string_Coins, obj.ToString("D4"));
	}
	
	void HandleGameControllerOnCoinsToNextStarSegmentChanged (int obj)
	{
		// Stored as float to match the float seeded in Start.
		changeProperty(UIPropertyType.float_CoinsToNextStarSegment, (float)obj);
	}
	
	void HandleGameControllerOnComboBonusRequirementChanged (float obj)
	{
		changeProperty(UIPropertyType.float_CoinComboBonusRequirement, obj);
	}
	
	// the anonymous handlers of addListeners, kept to be removed again
	Action<int> _onCurrencyChanged, _onGemChanged, _onUtilsAhead1000Changed, _onUtilsAhead2500Changed, _onUtilsResurrectChanged, _onEnergyChanged;
	Action<float> _onStaminaChanged, _onStaminaPerGameChanged;
	
	/// <summary>
	/// Mirrors addListeners entry by entry; the lambdas are detached through their stored fields,
	/// since a new lambda would not match the attached one.
	/// </summary>
	void removeListeners(){
		GameController.OnComboBonusRequirementChanged -= HandleGameControllerOnComboBonusRequirementChanged;
		GameController.OnCoinsToNextStarSegmentChanged -= HandleGameControllerOnCoinsToNextStarSegmentChanged;
		GameController.OnCoinsChanged -= HandleGameControllerOnCoinsChanged;
		GameController.OnScoreChanged -= HandleGameControllerOnScoreChanged;
		GameController.OnNewHighscore -= HandleGameControllerOnNewHighscore;
		GameController.OnAchievedMissionsChanged -= HandleGameControllerOnAchievedMissionsChanged;
		GameController.OnDistanceChanged -= HandleGameControllerOnDistanceChanged;
		GameController.OnHealthHelmChanged -= HandleGameControllerOnHealthHelmChanged;
		GameController.OnHealthShieldChanged -= HandleGameControllerOnHealthShieldChanged;
		GameController.OnHealthBootsChanged -= HandleGameControllerOnHealthBootsChanged;
		GameController.OnAhead1000Visible -= HandleGameControllerOnAhead1000Visible;
		GameController.OnAhead2500Visible -= HandleGameControllerOnAhead2500Visible;
		GameController.OnResurrectVisible -= HandleGameControllerOnResurrectVisible;
		GameController.OnStarSegmentLevelChanged -= HandleGameControllerOnStarSegmentLevelChanged;
		GameController.OnGameStateChanged -= HandleGameControllerOnGameStateChanged;
		PurchaseController.OnPurchaseLoading -= onPurchaseLoading;
		PurchaseController.OnPurchaseFinished -= onPurchaseFinished;
		PurchaseController.OnPurchaseCancelled -= onPurchaseCancelled;
		PurchaseController.OnPurchaseFailed -= onPurchaseFailed;
		PlayerData.OnCurrencyChanged -= _onCurrencyChanged;
		PlayerData.OnGemChanged -= _onGemChanged;
		PlayerData.OnUtilsAhead1000Changed -= _onUtilsAhead1000Changed;
		PlayerData.OnUtilsAhead2500Changed -= _onUtilsAhead2500Changed;
		PlayerData.OnUtilsResurrectChanged -= _onUtilsResurrectChanged;
		PlayerData.OnEnergyChanged -= _onEnergyChanged;
		GameController.OnStaminaChanged -= _onStaminaChanged;
		GlobalSettings.StaminaPerGameChanged -= _onStaminaPerGameChanged;
	}
	
	/// <summary>
	/// Adds a key once: a duplicate logs a warning and leaves the stored value and watch entry as
	/// they were. Each new key raises OnPropertyChanged and gets a watch entry, even when
	/// watchProperties is off.
	/// </summary>
	void addProperty(UIPropertyType property, object obj){
		if (_dict_properties.ContainsKey(property)){
			Debug.LogWarning("MenuController already has property: " + property.ToString());
			return;
		}
		_dict_properties.Add(property, obj);
		
		if (OnPropertyChanged != null){
			OnPropertyChanged(property, obj);
		}

		UIPropertyWatch watch = new UIPropertyWatch();
		watch.name = property.ToString();
		watch.value = obj.ToString();
		list_watch_properties.Add(watch);
	}
	
	/// <summary>
	/// Upserts a value: a missing key is first registered through addProperty, then the value is
	/// assigned and OnPropertyChanged is raised.
	/// </summary>
	void changeProperty(UIPropertyType property, object obj){
		if (!_dict_properties.ContainsKey(property)){
			addProperty(property, obj);
		}
		_dict_properties[property] = obj;
		
		if (OnPropertyChanged != null){
			OnPropertyChanged(property, obj);
		}
		if (watchProperties){
			// Linear search by name; only the first matching entry is updated.
			foreach (UIPropertyWatch watch in list_watch_properties){
				if (watch.name.ToString() == property.ToString()){
					watch.value = obj.ToString();
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true only when the view was not already owned; then it becomes the top view and
	/// OnViewAdded fires.
	/// </summary>
	public bool AddView(UIViewType type){
		if (ownedViews.Contains(type)){
			return false;
		}
		ownedViews.Add(type);
		if (OnViewAdded!=null){
			OnViewAdded(type);
		}
		return true;
	}
	
	/// <summary>
	/// Removes the view from anywhere in the list, not only the top, and returns false if it was
	/// not owned.
	/// </summary>
	public bool RemoveView(UIViewType type){
		if (!ownedViews.Contains(type)){
			return false;
		}
		ownedViews.Remove(type);
		if (OnViewRemoved!=null){
			OnViewRemoved(type);
		}
		return true;
	}

	public bool ContainsView(UIViewType type){
		return ownedViews.Contains(type);
	}

	/// <summary>
	/// Last added view, or None when nothing is open; e.g. after adding Pause then StoreLoading,
	/// StoreLoading is on top.
	/// </summary>
	public UIViewType GetTopView(){
		if (ownedViews.Count>0){
			return ownedViews[ownedViews.Count-1];
		} else {
			return UIViewType.None;
		}
	}

	/// <summary>
	/// Does nothing on an empty list; unlike RemoveView it reports no result.
	/// </summary>
	public void PopView(){
		if (ownedViews.Count>0){
			UIViewType type = ownedViews[ownedViews.Count-1]; // pop last view
			ownedViews.RemoveAt(ownedViews.Count-1);
			if (OnViewRemoved!=null){
				OnViewRemoved(type);
			}
		}
	}
	
	void enablePopUP(bool b){
		ui_POPUP.SetActive(b);
	}
	
	/// <summary>
	/// Shows a native alert with an empty title and an OK button; it does not touch ui_POPUP or
	/// _isPopUp.
	/// </summary>
	public static void ShowPopUP(string str){
		EtceteraAndroid.showAlert2(string.Empty, str, "OK");
	}

	/// <summary>
	/// Hides the in-scene popup object, so ui_POPUP must be assigned.
	/// </summary>
	public static void ClosePopUp(){
		_instance._isPopUp = false;
		_instance.enablePopUP(false);
	}

	public static void ShowUpdatePopUp(){
		_instance.ui_UPDATE.SetActive(true);
	}
	
	/// <summary>
	/// Publishes the continue price both as text and as a number, then the availability flag. When
	/// no continue is available and iapBtn is set, the button is handed to GameController.
	/// </summary>
	public void updateContinueInfo(){
		changeProperty(UIPropertyType.string_ContinuePrice, GameController.GetInstance().getContinuePrice().ToString());
		changeProperty(UIPropertyType.int_ContinuePrice, GameController.GetInstance().getContinuePrice());
		bool hasContinues = GameController.GetInstance().canContinue();
		changeProperty(UIPropertyType.bool_HasContinues, hasContinues);
		
		if (!hasContinues && iapBtn != null){
			GameController.GetInstance().setContinueIAPBtn(iapBtn);
		}
		if (uiss_continueBtn) uiss_continueBtn.color = hasContinues? color_avaliable:color_unavaliable;
	}

	/// <summary>
	/// The yes button calls the method named by callback on caller; the cancel button is wired by
	/// name to onYesNoDialogCancel on this object, so renaming that method breaks cancel.
	/// </summary>
	public static void showYesCancelDialog(GameObject caller, string callback, string desc, string yes, string cancel){
		_instance.ui_YESCANCEL.uiLabel_YesCancel_desc.text = desc;
		_instance.ui_YESCANCEL.uiLabel_Yes.text = yes;
		_instance.ui_YESCANCEL.uiLabel_No.text = cancel;
		_instance.ui_YESCANCEL.yesButton.eventReceiver = caller;
		_instance.ui_YESCANCEL.yesButton.callWhenFinished = callback;
		_instance.ui_YESCANCEL.cancelButton.eventReceiver = _instance.gameObject;
		_instance.ui_YESCANCEL.cancelButton.callWhenFinished = "onYesNoDialogCancel";
		_instance.ui_YESCANCEL.gameObject.SetActive(true);
	}
	
	void onYesNoDialogCancel(){
		this.ui_YESCANCEL.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// blockBackBtn is set only when StoreLoading was newly added, so a second loading event does
	/// nothing extra.
	/// </summary>
	void onPurchaseLoading(){
		if (AddView(UIViewType.StoreLoading)){
			GameController.GetInstance().blockBackBtn = true;
		}
	}
	
	/// <summary>
	/// A finished purchase also closes the not-enough-coins and not-enough-gems views, which
	/// RemoveView ignores when they are not open.
	/// </summary>
	void onPurchaseFinished(){
		if (RemoveView(UIViewType.StoreLoading)){
			GameController.GetInstance().blockBackBtn = false;
		}
		RemoveView(UIViewType.NotEnoughCoins);
		RemoveView(UIViewType.NotEnoughGems);
	}
	
	void onPurchaseFailed(){
		if (RemoveView(UIViewType.StoreLoading)){
			GameController.GetInstance().blockBackBtn = false;
		}
	}
	
	void onPurchaseCancelled(){
		if (RemoveView(UIViewType.StoreLoading)){
			GameController.GetInstance().blockBackBtn = false;
		}
	}

	/// <summary>
	/// Property chosen by c_prop for the next c_val; invalid means none is chosen.
	/// </summary>
	UIPropertyType c_type=UIPropertyType.invalid;

	/// <summary>
	/// Both the IsDefined check and Parse match the enum name case-sensitively, so "int_score" is
	/// rejected and resets c_type to invalid.
	/// </summary>
	public void c_prop(string type){
		if (Enum.IsDefined(typeof(UIPropertyType), type)){
			c_type = (UIPropertyType) Enum.Parse(typeof(UIPropertyType), type, false);
			LogController.Log("set c_type to " + c_type);
		} else {
			c_type = UIPropertyType.invalid;
			LogController.Log("name not defined for UIPropertyType");
		}
	}

	/// <summary>
	/// Pushes obj through changeProperty, so subscribers see it like any game-driven change; the
	/// value is not checked against the type the key names.
	/// </summary>
	public void c_val(object obj){
		if (c_type != UIPropertyType.invalid){
			LogController.Log("change property " + c_type + " to " + obj.ToString());
			changeProperty(c_type, obj);
		} else {
			LogController.Log("property invalid, set using c_prop");
		}
	}

	/// <summary>
	/// Parses a view name as c_prop does and adds it with AddView, logging whether it was already
	/// owned.
	/// </summary>
	public void c_addView(string view){
		if (Enum.IsDefined(typeof(UIViewType), view)){
			if (AddView((UIViewType) Enum.Parse(typeof(UIViewType), view, false))){
				LogController.Log("adding view: " + view);
			} else {
				LogController.Log("view already owned");
			}
		} else {
			LogController.Log("name not defined for UIViewType");
		}
	}

	/// <summary>
	/// Removes a named view from any position through RemoveView.
	/// </summary>
	public void c_removeView(string view){
		if (Enum.IsDefined(typeof(UIViewType), view)){
			if (RemoveView((UIViewType) Enum.Parse(typeof(UIViewType), view, false))){
				LogController.Log("removing view: " + view);
			} else {
				LogController.Log("view not owned");
			}
		} else {
			LogController.Log("name not defined for UIViewType");
		}
	}

}
