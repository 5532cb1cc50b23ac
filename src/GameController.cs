/*
 * Drives the game through a gameState machine whose setter broadcasts every transition, so views
 * react to the state instead of being called directly. UI commands arrive through guiEvent: Play
 * calls startRun, which runs prepareRun to reset the player, chaser, score, coins, star segments,
 * multiplier, gear health and stamina, and then enters playing. During a run, handlers subscribed
 * in Awake to player, coin, power-up, theme and purchase events feed addScore, addCoins and
 * setStamina, and each of these raises its own change event for the HUD. A death leads to
 * askForContinue when the shipped data allows continues, and otherwise to gameOver, which banks
 * the run's coins and score in PlayerData. Other scripts share the static events and the static
 * _instance, so Awake must run before anything calls GetInstance.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Runs the game: the state machine behind the views, the run from OnPrepareRun to game over, the
/// run's score, coins, stamina and gear health, power-up effects and the continue prompt.
/// </summary>
public class GameController : MonoBehaviour {

	/// <summary>
	/// guiEvent checks the state before acting, so one button can do different things: Unpause goes
	/// from pauseMenu to resumeCountDown, and from resumeCountDown to playing.
	/// </summary>
	public enum gameState {
		opening,
		title,
		startMenu,
		playing,
		pauseMenu,
		resumeCountDown,
		askForContinue,
		gameOver,
		store,
		characterStore,
		IAP,
		missions,
		missionReport,
		stats,
		options,
		leaderboard,
		facebookList,
		dailyBonus,
		notEnoughCoins,
		notEnoughGems,
		featurePage
	}

	/// <summary>
	/// Raised with the old and new state on every assignment to currentGameState, even when the
	/// value is unchanged.
	/// </summary>
	public static Action<gameState,gameState> OnGameStateChanged;
	public static Action OnGameInit;
	/// <summary>
	/// Raised at the start of each run, after the power-up levels are copied from PlayerData and
	/// before the player and chaser are reset.
	/// </summary>
	public static Action OnPrepareRun;
	public static Action OnGameStarted;
	/// <summary>
	/// Raised only when the run's score is strictly above the stored highest score.
	/// </summary>
	public static Action<int> OnNewHighscore;
	public static Action<int> OnGameFinishedDistance;
	public static Action<int> OnScoreChanged;
	public static Action<int> OnCoinsChanged;
	/// <summary>
	/// During a run it carries the distance including the cell just entered; it is sent 0 when a
	/// run is prepared.
	/// </summary>
	public static Action<int> OnDistanceChanged;
	public static Action<float> OnStaminaChanged;
	/// <summary>
	/// Carries the coin count needed to fill the next star segment, taken from
	/// comboBonusRequirement.
	/// </summary>
	public static Action<float> OnComboBonusRequirementChanged;
	public static Action<int> OnCoinsToNextStarSegmentChanged;
	public static Action<int> OnStarSegmentLevelChanged;
	public static Action<int> OnAchievedMissionsChanged;
	public static Action<float> OnHealthHelmChanged;
	public static Action<float> OnHealthShieldChanged;
	public static Action<float> OnHealthBootsChanged;
	public static Action<bool> OnAhead1000Visible;
	public static Action<bool> OnAhead2500Visible;
	public static Action<bool> OnResurrectVisible;
	public static Action<gameState> OnInPurchaseDialog;
	public static Action OnInPurchaseDialogFromCharStore;

	// power-up levels of the current run
	public static int PowerupBoost;
	/// <summary>
	/// These static levels are copied from PlayerData in prepareRun, so changes to PlayerData
	/// during a run apply from the next run.
	/// </summary>
	public static int PowerupInvisibility;
	public static int PowerupMagnet;

	public PlayerController playerController;
	public ChaserController chaserController;
	public GameObject floor;

	// HUD power-up indicators
	public GameObject puBoost;
	public GameObject puInvis;
	public GameObject puMagnet;

	/// <summary>
	/// Set only by useUtil and cleared in prepareRun; this class never reads it.
	/// </summary>
	public bool ahead1000Active;
	public bool ahead2500Active;
	public bool isUtilButtonPressed;
	public bool isRestartingGame;
	/// <summary>
	/// While true, the Back gui event does nothing at all.
	/// </summary>
	public bool blockBackBtn;
	/// <summary>
	/// Stamina drains only while this is true; nothing in this class sets it.
	/// </summary>
	public bool checkStamina;
	/// <summary>
	/// How many seconds the utility buttons stay visible after a run starts.
	/// </summary>
	public float utilButtonsVisibleTime = 5f;

	/// <summary>
	/// Kept within 0 to staminaPerGame, because every write here goes through setStamina.
	/// </summary>
	public float _CurrentStamina;
	public int currentScore;
	public int currentCoins;
	/// <summary>
	/// Set to 1 plus the number of achieved missions on each run; for example, 3 missions give a
	/// multiplier of 4.
	/// </summary>
	public int currentMultiplier = 1;
	public int AchievedMissionsCount;
	/// <summary>
	/// nextStarRequirement uses index star level + 1, so element 0 is never read: level 0 needs 50
	/// coins, level 1 needs 100, and level 2 and above need 200.
	/// </summary>
	public int[] comboBonusRequirement = { 0, 50, 100, 200 };
	public int megaCoinValuePerLevel = 20;

	public CurrencyType continueCurrencyType = CurrencyType.Coin;
	/// <summary>
	/// The base price; getContinuePrice doubles it for each continue already used in the run.
	/// </summary>
	public int continuePrice = 500;
	/// <summary>
	/// Coins collected between the last theme change and the one before it, or since the run
	/// started.
	/// </summary>
	public int numCoinsUsedLastRound;

	private gameState _currentGameState = gameState.opening;
	/// <summary>
	/// The screen that Back returns to; openMenu records it only when leaving title, startMenu or
	/// gameOver.
	/// </summary>
	private gameState _stateBeforeMenu = gameState.title;
	/// <summary>
	/// A value of -1 means that piece of gear is not in use for the run.
	/// </summary>
	private float _healthHelm = -1, _healthShield = -1, _healthBoots = -1;
	private int _starSegmentLevel;
	private int _coinsToNextStarSegment;
	private int _coinsAtStageStart;
	private int _continuesUsed;
	/// <summary>
	/// Counts down in Update only while playing, so a paused game freezes it.
	/// </summary>
	private float _utilButtonsTimer;
	private IAPBtn _continueIAPBtn;

	static GameController _instance;

	/// <summary>
	/// Logs a warning and returns null before Awake has run, or after OnDestroy.
	/// </summary>
	public static GameController GetInstance() {
		if (_instance == null) {
			Debug.LogWarning("GameController uninitialized");
		}
		return _instance;
	}

	/// <summary>
	/// Falls back to opening when no controller exists.
	/// </summary>
	public static gameState GetCurrentGameState() {
		return _instance != null ? _instance.currentGameState : gameState.opening;
	}

	public gameState currentGameState {
		get { return _currentGameState; }
		// There is no equality check, so setting the same state still logs and raises
		// OnGameStateChanged.
		set {
			gameState oldState = _currentGameState;
			_currentGameState = value;
			Debug.Log("Game state: " + oldState + " -> " + value);
			if (OnGameStateChanged != null) {
				OnGameStateChanged(oldState, value);
			}
		}
	}

	public float HealthHelm {
		get { return _healthHelm; }
		set { _healthHelm = value; if (OnHealthHelmChanged != null) OnHealthHelmChanged(value); }
	}

	public float HealthShield {
		get { return _healthShield; }
		set { _healthShield = value; if (OnHealthShieldChanged != null) OnHealthShieldChanged(value); }
	}

	public float HealthBoots {
		get { return _healthBoots; }
		set { _healthBoots = value; if (OnHealthBootsChanged != null) OnHealthBootsChanged(value); }
	}

	/// <summary>
	/// Subscribing here, before Start raises OnGameInit, means the handlers exist for the first
	/// run; OnDestroy removes each of the same handlers.
	/// </summary>
	void Awake() {
		_instance = this;
		PlayerController.PlayerEvent += playerEvent;
		CoinController.CoinEvent += coinEvent;
		PowerupsController.PowerupEvent += powerupEvent;
		RoadController.OnThemeChangeCompleted += onThemeChangeCompleted;
		PurchaseController.OnMoneyReceived += onMoneyReceived;
		PurchaseController.OnGemReceived += onGemReceived;
		PurchaseController.OnPurchaseStoreNotEnoughCoins += onNotEnoughCoins;
		PurchaseController.OnPurchasePowerUpNotEnoughCoins += onNotEnoughCoins;
		PurchaseController.OnPurchaseUpgradeNotEnoughCoins += onNotEnoughCoins;
		PurchaseController.OnPurchaseStoreNotEnoughGems += onNotEnoughGems;
		PurchaseController.OnPurchasePowerUpNotEnoughGems += onNotEnoughGems;
		PurchaseController.OnPurchaseUpgradeNotEnoughGems += onNotEnoughGems;
		PurchaseController.OnPurchasedCharNotEnoughCoins += onCharNotEnoughCoins;
		PurchaseController.OnPurchasedCharNotEnoughGems += onCharNotEnoughGems;
	}

	void OnDestroy() {
		PlayerController.PlayerEvent -= playerEvent;
		CoinController.CoinEvent -= coinEvent;
		PowerupsController.PowerupEvent -= powerupEvent;
		RoadController.OnThemeChangeCompleted -= onThemeChangeCompleted;
		PurchaseController.OnMoneyReceived -= onMoneyReceived;
		PurchaseController.OnGemReceived -= onGemReceived;
		PurchaseController.OnPurchaseStoreNotEnoughCoins -= onNotEnoughCoins;
		PurchaseController.OnPurchasePowerUpNotEnoughCoins -= onNotEnoughCoins;
		PurchaseController.OnPurchaseUpgradeNotEnoughCoins -= onNotEnoughCoins;
		PurchaseController.OnPurchaseStoreNotEnoughGems -= onNotEnoughGems;
		PurchaseController.OnPurchasePowerUpNotEnoughGems -= onNotEnoughGems;
		PurchaseController.OnPurchaseUpgradeNotEnoughGems -= onNotEnoughGems;
		PurchaseController.OnPurchasedCharNotEnoughCoins -= onCharNotEnoughCoins;
		PurchaseController.OnPurchasedCharNotEnoughGems -= onCharNotEnoughGems;
		// Clears the static only while it still points here, so a newer instance that has already
		// run Awake is kept.
		if (_instance == this) _instance = null;
	}

	// The title comes one frame after init, once every view and menu has started.
	IEnumerator Start() {
		if (OnGameInit != null) {
			OnGameInit();
		}
		// Waits one frame before moving to the title state.
		yield return null;
		currentGameState = gameState.title;
	}

	void Update() {
		// Outside playing, both the utility button timer and stamina drain stay frozen.
		if (currentGameState != gameState.playing) {
			return;
		}
		if (_utilButtonsTimer > 0) {
			_utilButtonsTimer -= Time.deltaTime;
			if (_utilButtonsTimer <= 0) {
				showUtilButtons(false);
			}
		}
		// Stamina stops draining once the runner is dying or dead.
		if (checkStamina && playerController.currentAction != PlayerController.playerAction.dying
			&& playerController.currentAction != PlayerController.playerAction.dead) {
			// For example, with staminaPerGame 100 and a drain of 2 per second, the runner dies of
			// exhaustion after 50 seconds unless stamina is refilled.
			setStamina(_CurrentStamina - Time.deltaTime * GlobalSettings.GetInstance().staminaDecreasePerSecond);
			if (_CurrentStamina <= 0) {
				playerController.killPlayer(PlayerController.playerCollisionResult.noStamina);
			}
		}
	}

	/*** RUN ***/

	void prepareRun() {
		PowerupBoost = PlayerData.powerupBoost;
		PowerupInvisibility = PlayerData.powerupInvisibility;
		PowerupMagnet = PlayerData.powerupMagnet;

		if (OnPrepareRun != null) {
			OnPrepareRun();
		}
		// The player and chaser are reset only after the OnPrepareRun listeners have run.
		playerController.reset();
		chaserController.reset();
		playerController.checkAndEnableUpgrades();

		// Gear counts only when the player has at least one of it and has it equipped; the setters
		// raise their change events so the HUD updates.
		HealthHelm = (PlayerData.utilsHelmet > 0 && PlayerData.isUtilsHelmetEquipied) ? PlayerData.utilsHelmet : -1;
		HealthShield = (PlayerData.utilsShield > 0 && PlayerData.isUtilsShieldEquipied) ? PlayerData.utilsShield : -1;
		HealthBoots = (PlayerData.utilsBoots > 0 && PlayerData.isUtilsBootsEquipied) ? PlayerData.utilsBoots : -1;

		ahead1000Active = ahead2500Active = false;
		isUtilButtonPressed = false;
		_continuesUsed = 0;
		currentScore = 0;
		currentCoins = 0;
		_coinsAtStageStart = 0;
		_starSegmentLevel = 0;
		_coinsToNextStarSegment = 0;
		AchievedMissionsCount = 0;
		// Counts every MissionList value that PlayerData marks as achieved.
		foreach (MissionsController.MissionList m in Enum.GetValues(typeof(MissionsController.MissionList))) {
			if (PlayerData.getMission(m)) AchievedMissionsCount++;
		}
		currentMultiplier = 1 + AchievedMissionsCount;

		if (OnScoreChanged != null) OnScoreChanged(currentScore);
		if (OnCoinsChanged != null) OnCoinsChanged(currentCoins);
		if (OnDistanceChanged != null) OnDistanceChanged(0);
		if (OnStarSegmentLevelChanged != null) OnStarSegmentLevelChanged(0);
		if (OnCoinsToNextStarSegmentChanged != null) OnCoinsToNextStarSegmentChanged(0);
		// Sends comboBonusRequirement[1], the same value nextStarRequirement gives at level 0.
		if (OnComboBonusRequirementChanged != null) OnComboBonusRequirementChanged(comboBonusRequirement[1]);
		if (OnAchievedMissionsChanged != null) OnAchievedMissionsChanged(AchievedMissionsCount);
		// setStamina clamps to staminaPerGame, so each run starts with full stamina.
		setStamina(GlobalSettings.GetInstance().staminaPerGame);
	}

	/// <summary>
	/// prepareRun resets everything before the state becomes playing, so state listeners see fresh
	/// values; OnGameStarted is raised last.
	/// </summary>
	void startRun() {
		prepareRun();
		isRestartingGame = false;
		currentGameState = gameState.playing;
		showUtilButtons(true);
		if (OnGameStarted != null) {
			OnGameStarted();
		}
	}

	void showUtilButtons(bool b) {
		// Passing false clears the timer, so Update stops counting down.
		_utilButtonsTimer = b ? utilButtonsVisibleTime : 0;
		// Each button is shown only when b is true and the player owns at least one of that item.
		if (OnAhead1000Visible != null) OnAhead1000Visible(b && PlayerData.utilsAhead1000 > 0);
		if (OnAhead2500Visible != null) OnAhead2500Visible(b && PlayerData.utilsAhead2500 > 0);
		if (OnResurrectVisible != null) OnResurrectVisible(b && PlayerData.utilsResurrect > 0);
	}

	void setStamina(float value) {
		// The clamp also caps the Stamina power-up, so it cannot overfill.
		_CurrentStamina = Mathf.Clamp(value, 0, GlobalSettings.GetInstance().staminaPerGame);
		if (OnStaminaChanged != null) {
			OnStaminaChanged(_CurrentStamina);
		}
	}

	void addScore(int points) {
		currentScore += points;
		if (OnScoreChanged != null) OnScoreChanged(currentScore);
	}

	void addCoins(int coins) {
		currentCoins += coins;
		_coinsToNextStarSegment += coins;
		// Each filled star segment raises the level.
		if (_coinsToNextStarSegment >= nextStarRequirement()) {
			_coinsToNextStarSegment = 0;
			_starSegmentLevel++;
			if (OnStarSegmentLevelChanged != null) OnStarSegmentLevelChanged(_starSegmentLevel);
			if (OnComboBonusRequirementChanged != null) OnComboBonusRequirementChanged(nextStarRequirement());
		}
		if (OnCoinsToNextStarSegmentChanged != null) OnCoinsToNextStarSegmentChanged(_coinsToNextStarSegment);
		if (OnCoinsChanged != null) OnCoinsChanged(currentCoins);
		// The score uses the level after any promotion: 10 coins with multiplier 4 at the new
		// level 1 score 10 × 4 × 2 = 80.
		addScore(coins * currentMultiplier * (1 + _starSegmentLevel));
	}

	// the coins that fill the next star segment; the last requirement repeats
	int nextStarRequirement() {
		// Mathf.Min caps the index at the last element, so levels 2, 5 or higher all need
		// comboBonusRequirement[3].
		return comboBonusRequirement[Mathf.Min(_starSegmentLevel + 1, comboBonusRequirement.Length - 1)];
	}

	void playerEvent(PlayerController.playerEventType eventType, PlayerController player) {
		switch (eventType) {
		case PlayerController.playerEventType.newCell:
			// raised before the player counts the cell just entered
			if (OnDistanceChanged != null) OnDistanceChanged(player.distanceTravelled + GlobalSettings.GetInstance().roadDistancePerCell);
			// Each cell scores roadDistancePerCell times the multiplier; for example, 10 × 4 = 40.
			addScore(GlobalSettings.GetInstance().roadDistancePerCell * currentMultiplier);
			break;
		case PlayerController.playerEventType.playerDied:
			// Ignores deaths outside playing, such as a second playerDied during askForContinue.
			if (currentGameState != gameState.playing) break;
			// This checks only the shipped flag, not whether the player can pay; payment is
			// checked later in payContinue.
			if (GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().canContinue) {
				currentGameState = gameState.askForContinue;
			} else {
				gameOver();
			}
			break;
		}
	}

	void coinEvent(CoinController.CoinValue coinValue, Vector3 worldPos) {
		// A CoinValue with underlying value n adds n + 1 coins, so value 0 adds 1.
		addCoins((int)coinValue + 1);
	}

	void onThemeChangeCompleted(RoadTheme theme) {
		// Coins collected since the previous theme change, then the start point moves up for the
		// next stage.
		numCoinsUsedLastRound = currentCoins - _coinsAtStageStart;
		_coinsAtStageStart = currentCoins;
	}

	void gameOver() {
		// The state changes first, so state listeners run before this run's coins and score are
		// written to PlayerData.
		currentGameState = gameState.gameOver;
		int distance = playerController.distanceTravelled;
		// All coins collected in the run are banked; continue costs are taken from the balance
		// separately.
		PlayerData.currency += currentCoins;
		PlayerData.lastRun = distance;
		PlayerData.totalGames++;
		// A tie with the stored score neither saves it nor raises OnNewHighscore.
		if (currentScore > PlayerData.highestScore) {
			PlayerData.highestScore = currentScore;
			if (OnNewHighscore != null) OnNewHighscore(currentScore);
		}
		RoadTutorialController.SaveTutorialsDone();
		if (OnGameFinishedDistance != null) OnGameFinishedDistance(distance);
		// Stays true until the next startRun clears it.
		isRestartingGame = true;
	}

	/*** POWER-UPS ***/

	public void powerupEvent(PowerupsController.PowerupType type, Vector3 pos, float value) {
		// Every type except ShortInvisible is passed to pickPowerup, including MegaCoin and
		// Stamina.
		if (type != PowerupsController.PowerupType.ShortInvisible) {
			playerController.pickPowerup(type);
		}
		switch (type) {
		case PowerupsController.PowerupType.Boost:
			playerController.startBoost();
			showIndicator(puBoost);
			break;
		case PowerupsController.PowerupType.Invisible:
			playerController.makeInvisible(true);
			showIndicator(puInvis);
			break;
		case PowerupsController.PowerupType.ShortInvisible:
			playerController.makeInvisible(false);
			showIndicator(puInvis);
			break;
		case PowerupsController.PowerupType.Magnet:
			playerController.startMagnet();
			showIndicator(puMagnet);
			break;
		case PowerupsController.PowerupType.MegaCoin:
			// Goes through addCoins, so it also fills star segments and scores points; for
			// example, level 3 gives 60 coins.
			addCoins(PlayerData.powerupMegaCoin * megaCoinValuePerLevel);
			break;
		case PowerupsController.PowerupType.Stamina:
			setStamina(_CurrentStamina + value);
			break;
		}
	}

	void showIndicator(GameObject indicator) {
		if (indicator == null) return;
		// Disabling the tween stops any blinking from an earlier countdown, so picking up the
		// power-up again shows a steady indicator.
		indicator.SetActiveRecursively(true);
		UITweener tween = indicator.GetComponent<UITweener>();
		if (tween != null) tween.enabled = false;
	}

	// The indicator starts blinking once the effect is about to end.
	void countDown(GameObject indicator) {
		if (indicator == null) return;
		UITweener tween = indicator.GetComponent<UITweener>();
		// The tween starts only if it is not already running, so repeated countdown calls do not
		// restart the blink.
		if (tween != null && !tween.enabled) tween.Play(true);
	}

	public void countDownBoost() {
		countDown(puBoost);
	}

	public void countDownInvi() {
		countDown(puInvis);
	}

	public void countDownMagnet() {
		countDown(puMagnet);
	}

	/// <summary>
	/// Raises the same coin event that CoinsController raises when a boost starts.
	/// </summary>
	public void resetMagnet() {
		if (CoinsController.CoinControllerEvent != null) {
			CoinsController.CoinControllerEvent();
		}
	}

	/*** CONTINUE ***/

	/// <summary>
	/// The price doubles with each continue used in the run.
	/// </summary>
	public int getContinuePrice() {
		// The left shift doubles the price per continue: 500, then 1000, then 2000; prepareRun
		// resets the count each run.
		return continuePrice << _continuesUsed;
	}

	/// <summary>
	/// Any type other than Coin is paid from gems.
	/// </summary>
	public bool canContinue() {
		int owned = continueCurrencyType == CurrencyType.Coin ? PlayerData.currency : PlayerData.gems;
		return GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().canContinue && owned >= getContinuePrice();
	}

	public void setContinueIAPBtn(IAPBtn btn) {
		_continueIAPBtn = btn;
	}

	/// <summary>
	/// When the player can't afford it, this shows the matching not-enough view, simulates a click
	/// on the registered IAP button, and does not continue.
	/// </summary>
	void payContinue() {
		if (!canContinue()) {
			MenuController.GetInstance().AddView(continueCurrencyType == CurrencyType.Coin ? UIViewType.NotEnoughCoins : UIViewType.NotEnoughGems);
			if (_continueIAPBtn != null) {
				_continueIAPBtn.SendMessage("OnClick");
			}
			return;
		}
		if (continueCurrencyType == CurrencyType.Coin) {
			PlayerData.currency -= getContinuePrice();
		} else {
			PlayerData.gems -= getContinuePrice();
		}
		// The count goes up only after payment, so the price charged is the current one and the
		// next continue costs double.
		_continuesUsed++;
		continueGame();
	}

	/// <summary>
	/// Resumes a run from the continue prompt, past the cell the runner died on, through the resume
	/// countdown.
	/// </summary>
	public void continueGame() {
		// Does nothing outside the continue prompt.
		if (currentGameState != gameState.askForContinue) {
			return;
		}
		playerController.resurrect();
		playerController.makeInvisible(false);
		// The game resumes through the countdown; an Unpause during resumeCountDown then moves to
		// playing.
		currentGameState = gameState.resumeCountDown;
	}

	/*** UTILITIES ***/

	void useUtil(GuiEvents.GuiEventType type) {
		// Utilities work only while playing; each one needs a stock above zero, uses one, and
		// hides its own button.
		if (currentGameState != gameState.playing) return;
		switch (type) {
		case GuiEvents.GuiEventType.UseAhead1000:
			if (PlayerData.utilsAhead1000 <= 0) return;
			PlayerData.utilsAhead1000--;
			ahead1000Active = true;
			// Both ahead items use the boost and its indicator.
			playerController.startBoost();
			showIndicator(puBoost);
			if (OnAhead1000Visible != null) OnAhead1000Visible(false);
			break;
		case GuiEvents.GuiEventType.UseAhead2500:
			if (PlayerData.utilsAhead2500 <= 0) return;
			PlayerData.utilsAhead2500--;
			ahead2500Active = true;
			playerController.startBoost();
			showIndicator(puBoost);
			if (OnAhead2500Visible != null) OnAhead2500Visible(false);
			break;
		case GuiEvents.GuiEventType.UseResurrect:
			if (PlayerData.utilsResurrect <= 0) return;
			PlayerData.utilsResurrect--;
			playerController.enableWings(true);
			if (OnResurrectVisible != null) OnResurrectVisible(false);
			break;
		}
	}

	/*** PURCHASES ***/

	void onMoneyReceived(int amount, string msg) {
		// Purchased coins and gems are added to PlayerData whatever the game state.
		PlayerData.currency += amount;
	}

	void onGemReceived(int amount, string msg) {
		PlayerData.gems += amount;
	}

	void onNotEnoughCoins() {
		MenuController.GetInstance().AddView(UIViewType.NotEnoughCoins);
	}

	void onNotEnoughGems() {
		MenuController.GetInstance().AddView(UIViewType.NotEnoughGems);
	}

	/// <summary>
	/// The char-store event is raised before the not-enough view is added.
	/// </summary>
	void onCharNotEnoughCoins() {
		if (OnInPurchaseDialogFromCharStore != null) OnInPurchaseDialogFromCharStore();
		onNotEnoughCoins();
	}

	void onCharNotEnoughGems() {
		if (OnInPurchaseDialogFromCharStore != null) OnInPurchaseDialogFromCharStore();
		onNotEnoughGems();
	}

	/*** GUI ***/

	void openMenu(gameState state) {
		// Opening the menu already shown does nothing, so no state event is raised.
		if (currentGameState == state) return;
		// Only these three states are recorded, so moving from store to characterStore keeps Back
		// pointing at the first screen.
		if (currentGameState == gameState.title || currentGameState == gameState.startMenu || currentGameState == gameState.gameOver) {
			_stateBeforeMenu = currentGameState;
		}
		// The listener receives the state being left, not the IAP state.
		if (state == gameState.IAP && OnInPurchaseDialog != null) {
			OnInPurchaseDialog(currentGameState);
		}
		currentGameState = state;
	}

	public void guiEvent(GuiEvents.GuiEventType type) {
		LogController.Log("guiEvent " + type + " in " + currentGameState);
		switch (type) {
		case GuiEvents.GuiEventType.Play:
			// Play works only from these four states, so a Play during a run does not restart it.
			if (currentGameState == gameState.title || currentGameState == gameState.startMenu
				|| currentGameState == gameState.gameOver || currentGameState == gameState.characterStore) {
				startRun();
			}
			break;
		case GuiEvents.GuiEventType.Pause:
			if (currentGameState == gameState.playing) {
				currentGameState = gameState.pauseMenu;
			}
			break;
		case GuiEvents.GuiEventType.Unpause:
			if (currentGameState == gameState.pauseMenu) {
				currentGameState = gameState.resumeCountDown;
			} else if (currentGameState == gameState.resumeCountDown) {
				currentGameState = gameState.playing;
			}
			break;
		case GuiEvents.GuiEventType.Home:
			// Home from the pause menu ends the run through gameOver, which banks coins, before
			// going to title; so two state changes are raised.
			if (currentGameState == gameState.pauseMenu) {
				gameOver();
			}
			currentGameState = gameState.title;
			break;
		case GuiEvents.GuiEventType.Store:
			openMenu(gameState.store);
			break;
		case GuiEvents.GuiEventType.CharacterStore:
			openMenu(gameState.characterStore);
			break;
		case GuiEvents.GuiEventType.IAP:
			openMenu(gameState.IAP);
			break;
		case GuiEvents.GuiEventType.Back:
			if (blockBackBtn) break;
			// The non-short-circuit | removes all three views in one Back; if any was removed, the
			// state stays unchanged.
			if (MenuController.GetInstance().RemoveView(UIViewType.NotEnoughCoins) | MenuController.GetInstance().RemoveView(UIViewType.NotEnoughGems)
				| MenuController.GetInstance().RemoveView(UIViewType.Referral)) break;
			// With no dialog removed, Back returns to the screen recorded by openMenu.
			currentGameState = _stateBeforeMenu;
			break;
		case GuiEvents.GuiEventType.Continue:
			if (currentGameState == gameState.askForContinue) {
				payContinue();
			}
			break;
		case GuiEvents.GuiEventType.ContinueVideo:
			if (currentGameState == gameState.askForContinue) {
				// Only shows the video here; it does not change the state.
				MunerisController.GetInstance().ShowContinueVideo();
			}
			break;
		case GuiEvents.GuiEventType.GameOver:
			if (currentGameState == gameState.askForContinue) {
				gameOver();
			}
			break;
		default:
			// All other event types go to useUtil, which ignores any it does not handle.
			useUtil(type);
			break;
		}
	}
}
