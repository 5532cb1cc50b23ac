// The host's part: builds in code the game scene a Unity scene file would hold, with the real
// components of src/, their inspector fields set, and blank placeholders for art.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Holds the main components of one built scene so the driver can read state and press buttons
/// without searching for them. The static helpers create the GameObjects, components and
/// placeholder prefabs that Build wires together.
/// </summary>
public class Scene
{
	/// <summary>
	/// Each of these fields is set once by Build to the component it added there.
	/// </summary>
	public GameController game;
	public PlayerController player;
	public ChaserController chaser;
	public MenuController menu;
	public RoadController road;
	public GlobalSettings settings;
	public EventSystemController events;
	/// <summary>
	/// The top object for almost everything Build makes. It stays inactive until every field is
	/// wired.
	/// </summary>
	public GameObject root;

	// ---- placeholders ----

	public static GameObject Obj(string name, GameObject parent)
	{
		// A null parent leaves the object at the top of the scene, outside root. FBLeaderboard and
		// the StoreUtil template are made that way.
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// Shorthand so builder lines read as Add&lt;T&gt;(go). StoreScenes reaches it through its
	/// using static Scene.
	/// </summary>
	public static T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Makes a template object flagged as a prefab and gives it no parent, so it is not under root.
	/// Activating root at the end of Build therefore does not touch it. Components are added in the
	/// order given.
	/// </summary>
	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.isPrefab = true;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// The text defaults to empty. Program.Print lists only labels with non-empty text, so a label
	/// built this way shows there only after something sets its text.
	/// </summary>
	public static UILabel Label(string name, GameObject parent, string text = "")
	{
		UILabel l = Add<UILabel>(Obj(name, parent));
		l.text = text;
		return l;
	}

	/// <summary>
	/// The params array is copied into a new List, so the caller's array is not shared with the
	/// component.
	/// </summary>
	static UILabel PropertyLabel(string name, GameObject parent, params UIPropertyType[] props)
	{
		UILabel l = Label(name, parent);
		l.gameObject.AddComponent<UIPropertyLabel>().parameters = new List<UIPropertyType>(props);
		return l;
	}

	static UILabel LocalizedLabel(string name, GameObject parent, string key)
	{
		UILabel l = Label(name, parent);
		l.gameObject.AddComponent<UILocalizeWithFont>().key = key;
		return l;
	}

	/// <summary>
	/// Every button gets an AudioSource first, then the extra component types in the order given.
	/// </summary>
	public static GameObject Button(string name, GameObject parent, params Type[] components)
	{
		GameObject go = Obj(name, parent);
		Add<AudioSource>(go);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// The driver's click and press commands find these buttons by object name and send OnPress and
	/// OnClick to them.
	/// </summary>
	public static GameObject GuiButton(string name, GameObject parent, GuiEvents.GuiEventType type)
	{
		GameObject go = Button(name, parent);
		Add<GuiEvents>(go).guiEventType = type;
		return go;
	}

	/// <summary>
	/// The object name is the enum value plus "View". For example, UIViewType.Title gives
	/// "TitleView".
	/// </summary>
	public static GameObject View(UIViewType type, GameObject parent)
	{
		GameObject go = Obj(type + "View", parent);
		Add<UIViewComponent>(go).viewType = type;
		return go;
	}

	/// <summary>
	/// Reuses a clip the Animation already holds under that name; otherwise it adds a new
	/// one-second placeholder clip. Calling it twice with the same name returns the same clip. For
	/// example, Clips(anim, "run", "run_alt") on an empty Animation adds two clips and returns them
	/// in that order.
	/// </summary>
	static List<AnimationClip> Clips(Animation anim, params string[] names)
	{
		List<AnimationClip> list = new List<AnimationClip>();
		foreach (string n in names)
		{
			AnimationClip c = anim.GetClip(n);
			if (c == null)
			{
				c = new AnimationClip(n, 1f);
				anim.AddClip(c, n);
			}
			list.Add(c);
		}
		return list;
	}

	static GameObject Effect(string name)
	{
		return Prefab(name);
	}

	/// <summary>
	/// The name combines the type, for example "Powerup Boost". Each prefab carries a renderer, a
	/// sound source and a PowerupController of that type.
	/// </summary>
	static GameObject PowerupPrefab(PowerupsController.PowerupType type)
	{
		GameObject go = Prefab("Powerup " + type, typeof(MeshRenderer), typeof(AudioSource));
		go.AddComponent<PowerupController>().powerupType = type;
		return go;
	}

	/// <summary>
	/// The tile itself has no components. Only the child pickup carries the renderer, sound and
	/// Stamina-typed PowerupController.
	/// </summary>
	static GameObject StaminaTile(string name)
	{
		GameObject go = Prefab(name);
		GameObject pickup = Obj("StaminaPickup", go);
		// floats at the runner's height over the tile, as the coins do, so running through takes it
		pickup.transform.localPosition = new Vector3(0, 1f, 0);
		Add<MeshRenderer>(pickup);
		Add<AudioSource>(pickup);
		Add<PowerupController>(pickup).powerupType = PowerupsController.PowerupType.Stamina;
		return go;
	}

	// ---- the scene ----

	public static Scene Build()
	{
		Scene s = new Scene();
		// Built inactive, so every component wakes with its fields set, as from a scene file.
		GameObject root = s.root = new GameObject("Scene");
		root.SetActive(false);

		s.settings = Add<GlobalSettings>(Obj("GlobalSettings", root));
		Add<InitController>(Obj("InitController", root));
		Add<MunerisController>(Obj("MunerisController", root)).showPromo = true;
		Add<PPAController>(Obj("PPAController", root));
		Add<PurchaseController>(Obj("PurchaseController", root)).purchaseAmount = new int[] { 1000, 3000, 7500, 20000, 50000 };
		// the menu sounds the store and shop buttons look up by name
		AudioContainer audioContainer = Add<AudioContainer>(Obj("AudioContainer", root));
		foreach (string clip in new string[] { "generic", "error", "ui_purchase", "ui_consumable", "ui_on_off_items" }) audioContainer.audioClips.Add(new AudioClip(clip, 1f));
		AudioController audioController = Add<AudioController>(Obj("AudioController", root));
		// The UI sound source sits on the AudioController's own object.
		audioController.uiAudio = Add<AudioSource>(audioController.gameObject);
		// This object carries no components; only its tag marks it.
		Obj("PoolItemParent", root).tag = "PoolItemParent";

		// localization
		GameObject locGo = Obj("Localization", root);
		Localization localization = Add<Localization>(locGo);
		// Resources.Load returns null when no such asset exists, so a missing file leaves a null
		// entry in the array.
		localization.languages = new TextAsset[] { Resources.Load<TextAsset>("English") };
		DevicesLanguageChecking languageChecking = Add<DevicesLanguageChecking>(locGo);
		languageChecking.localization = localization;
		// one reference font, swapped for its replacement of the language
		UIFont font = Add<UIFont>(Obj("MainFont", locGo));
		// The reference array and each replacement array below hold exactly one font each.
		languageChecking.fontReferences = new UIFont[] { font };
		languageChecking.koreanFontReplacements = new UIFont[] { Add<UIFont>(Obj("KoreanFont", locGo)) };
		languageChecking.thaiFontReplacements = new UIFont[] { Add<UIFont>(Obj("ThaiFont", locGo)) };
		languageChecking.dynamicFontReplacements = new UIFont[] { Add<UIFont>(Obj("DynamicFont", locGo)) };
		// Maps the language name "English" to the same MainFont object used as the reference font.
		UILocalizedFont english = new UILocalizedFont();
		english.language = "English";
		english.font = font;
		Add<LocalizedFontSettings>(locGo).fonts = new List<UILocalizedFont> { english };

		// camera
		GameObject camGo = Obj("Main Camera", root);
		// Unity's Camera.main looks up the camera by this tag.
		camGo.tag = "MainCamera";
		Add<Camera>(camGo);
		CameraController cameraController = Add<CameraController>(camGo);
		// A separate camera for the UI. Menus passes it on to the stamina bar, the store and the
		// character shop.
		Camera uiCamera = Add<Camera>(Obj("UI Camera", root));

		// game
		GameObject gameGo = Obj("GameController", root);
		GameController game = s.game = Add<GameController>(gameGo);
		// The floor hangs directly under root, not under the GameController object.
		game.floor = Obj("Floor", root);
		// Program.Indicator reads these three objects to print which power-ups show on the HUD.
		game.puBoost = HudIndicator("puBoost", gameGo);
		game.puInvis = HudIndicator("puInvis", gameGo);
		game.puMagnet = HudIndicator("puMagnet", gameGo);
		game.checkStamina = true;

		// input
		InputController input = Add<InputController>(Obj("InputController", root));
		input.go_gamePad = Obj("GamePad", root);
		// One InputBtn per value of InputBtnType, each named "Btn" plus the value and linked back
		// to the same InputController.
		foreach (InputBtnType t in Enum.GetValues(typeof(InputBtnType)))
		{
			InputBtn btn = Add<InputBtn>(Obj("Btn" + t, input.go_gamePad));
			btn.inputBtnType = t;
			btn.inputController = input;
		}

		// road
		GameObject roadGo = Obj("Road", root);
		RoadController road = s.road = Add<RoadController>(roadGo);
		// Four themes, with needShowFloor on even indexes only. That gives theme_0 and theme_2
		// true, and theme_1 and theme_3 false.
		road.roadThemes = new RoadTheme[4];
		for (int i = 0; i < road.roadThemes.Length; i++)
		{
			road.roadThemes[i] = new RoadTheme();
			road.roadThemes[i].themeName = "theme_" + i;
			road.roadThemes[i].needShowFloor = i % 2 == 0;
		}
		// One coin-set template holding three coins at height 1. Their z positions are -1, 0 and
		// 1, so the set spans two units along the road.
		GameObject coinSet = Prefab("CoinSet");
		CoinSetController coinSetController = Add<CoinSetController>(coinSet);
		coinSetController.coins = new CoinController[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject coin = Obj("Coin" + i, coinSet);
			Add<MeshRenderer>(coin);
			coin.transform.localPosition = new Vector3(0, 1f, -1f + i);
			coinSetController.coins[i] = Add<CoinController>(coin);
		}
		road.coinSetPrefabs = new GameObject[] { coinSet };
		road.bombPrefab = Prefab("Bomb");

		// power-ups
		PowerupsController powerups = Add<PowerupsController>(Obj("Powerups", root));
		powerups.prefabBoost = PowerupPrefab(PowerupsController.PowerupType.Boost);
		powerups.prefabInvisibilty = PowerupPrefab(PowerupsController.PowerupType.Invisible);
		powerups.prefabMagnet = PowerupPrefab(PowerupsController.PowerupType.Magnet);
		powerups.prefabMegaCoin = PowerupPrefab(PowerupsController.PowerupType.MegaCoin);
		powerups.poolInstanceCount = 3;
		powerups.staminaTile_Switch = StaminaTile("StaminaSwitch");
		powerups.staminaTile_I = StaminaTile("StaminaI");
		powerups.staminaTile_I_Half = StaminaTile("StaminaIHalf");
		powerups.staminaTile_I_Half_Front = StaminaTile("StaminaIHalfFront");
		powerups.staminaTile_I_Half_Rear = StaminaTile("StaminaIHalfRear");
		powerups.staminaTile_I_Half_Both = StaminaTile("StaminaIHalfBoth");
		powerups.staminaTile_I_Half_Wide = StaminaTile("StaminaIHalfWide");
		powerups.staminaTile_I_Broken = StaminaTile("StaminaIBroken");
		powerups.staminaTile_I_Jump = StaminaTile("StaminaIJump");
		powerups.staminaTile_I_JumpDuck = StaminaTile("StaminaIJumpDuck");
		powerups.staminaTile_I_Duck = StaminaTile("StaminaIDuck");
		powerups.staminaTile_L = StaminaTile("StaminaL");
		powerups.staminaTile_T = StaminaTile("StaminaT");

		// runner and chaser
		PlayerController player = s.player = Runner("Player", root, game);
		game.playerController = player;
		cameraController.targetTransform = player.transform;
		GameObject chaserGo = Obj("Chaser", root);
		Add<AudioSource>(chaserGo);
		Animation chaserAnim = Add<Animation>(chaserGo);
		ChaserController chaser = s.chaser = Add<ChaserController>(chaserGo);
		chaser.gameController = game;
		chaser.clipsRun = Clips(chaserAnim, "chaser_run");
		// Adds a "run" clip to the chaser's Animation that no field stores, so it can only be
		// reached by its name.
		Clips(chaserAnim, "run");
		chaser.clipsJump = Clips(chaserAnim, "chaser_jump");
		chaser.clipsDuck = Clips(chaserAnim, "chaser_duck");
		chaser.clipsEatPlayer = Clips(chaserAnim, "chaser_eat");
		game.chaserController = chaser;

		// Menus takes the game and camera controllers for the character shop, so it has to run
		// after both exist.
		s.menu = Menus(root, game, uiCamera, cameraController);

		// services
		Muneris.Facebook.Facebook.AppNamespace = AppConfigController.GetCurrentAppConfig().facebookNamespace;
		// friends' scores already on Facebook: two in this game, one in another app
		Muneris.Facebook.Facebook.FeedScore("100000000000002", "Friend Ann", 150, Muneris.Facebook.Facebook.AppNamespace);
		Muneris.Facebook.Facebook.FeedScore("100000000000003", "Friend Bob", 20, Muneris.Facebook.Facebook.AppNamespace);
		Muneris.Facebook.Facebook.FeedScore("100000000000004", "Friend Cat", 99999, "othergame");
		// With no parent this object is active at once, so its components wake here, before root
		// is activated. The scores have to be fed before this line.
		Add<FBLeaderboardController>(Obj("FBLeaderboard", null));
		Add<GoogleGameController>(Obj("GoogleGame", root));
		GameObject googleButtons = Obj("GoogleButtons", root);
		// One GoogleGameBtn per value of GoogleGameBtnType, each named "Google" plus the value.
		foreach (GoogleGameBtnType t in Enum.GetValues(typeof(GoogleGameBtnType)))
		{
			Add<GoogleGameBtn>(Button("Google" + t, googleButtons)).googleGameBtnType = t;
		}
		s.events = Add<EventSystemController>(Obj("EventSystem", root));
		// The EVENT_SERVER_URL environment variable, when set, replaces the built-in prefix.
		s.events.apiURLPrefix = Environment.GetEnvironmentVariable("EVENT_SERVER_URL") ?? "http://127.0.0.1:8787/api.php";

		// Test_Pool screen
		GameObject testPoolItem = Prefab("TestPoolItem", typeof(MeshRenderer));
		Add<Test_Pool>(Obj("TestPool", root)).prefab = testPoolItem;
		// Wiring has to finish before this line: only components under root wake here. The prefab
		// templates and FBLeaderboard lie outside it.
		root.SetActive(true);
		return s;
	}

	/// <summary>
	/// The indicator starts inactive with its ping-pong colour tween disabled. Program.Indicator
	/// prints nothing while the object is inactive, and adds "(blinking)" once the tween is
	/// enabled.
	/// </summary>
	static GameObject HudIndicator(string name, GameObject parent)
	{
		GameObject go = Obj(name, parent);
		Add<UISprite>(go);
		TweenColor tween = Add<TweenColor>(go);
		tween.enabled = false;
		tween.style = UITweener.Style.PingPong;
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Used both for the playable runner and for each character-shop preview. StoreScenes passes a
	/// null game for the previews.
	/// </summary>
	public static PlayerController Runner(string name, GameObject parent, GameController game)
	{
		GameObject go = Obj(name, parent);
		Add<AudioSource>(go);
		Animation anim = Add<Animation>(go);
		PlayerController p = Add<PlayerController>(go);
		p.gameController = game;
		p.playerCharacter = name;
		p.rootTransform = Obj("Root", go).transform;
		p.clipsRun = Clips(anim, "run", "run_alt");
		p.clipsJump = Clips(anim, "jump");
		p.clipsDuck = Clips(anim, "duck");
		p.clipsStumble = Clips(anim, "stumble");
		p.clipsIdle = Clips(anim, "idle", "idle_alt");
		p.clipsActivated = Clips(anim, "activated");
		p.clipsStandbyAlternate = new List<AnimationClip>();
		// Clips returns a list; the single-clip fields take its only entry.
		p.clipStandby = Clips(anim, "standby")[0];
		p.clipActive = Clips(anim, "active")[0];
		// A "boost" clip is added that no field holds, so it is reachable only by name on the
		// Animation.
		Clips(anim, "boost");
		p.clipDieGap = Clips(anim, "die_gap")[0];
		p.clipDieWall = Clips(anim, "die_wall")[0];
		p.clipDieDuck = Clips(anim, "die_duck")[0];
		p.clipDieJump = Clips(anim, "die_jump")[0];
		p.clipDieBomb = Clips(anim, "die_bomb")[0];
		p.clipDieMonster = Clips(anim, "die_monster")[0];
		p.boostingBird = Prefab("BoostingBird");
		p.effect_boost = Add<EffectParticle>(Prefab("EffectBoost"));
		p.effect_magnet = Add<EffectParticle>(Prefab("EffectMagnet"));
		p.effect_invisible = Add<EffectParticle>(Prefab("EffectInvisible"));
		p.effect_slide = Effect("EffectSlide");
		p.effect_crash = Effect("EffectCrash");
		p.effect_splash = Effect("EffectSplash");
		p.effect_resurrection = Effect("EffectResurrection");
		p.effect_enableWings = Effect("EffectWings");
		p.effect_thruObstacleAtBoost = Effect("EffectThruObstacle");
		p.effect_pickPowerup = Effect("EffectPickPowerup");
		p.effect_pickStamina = Effect("EffectPickStamina");
		p.p_helmetCollision = Effect("HelmetCollision");
		p.p_shieldCollision = Effect("ShieldCollision");
		p.p_bootsCollision = Effect("BootsCollision");
		// Empty collections stand in where a real character would have materials, boot animations
		// and boot meshes.
		p.dynamicMats = new DynamicMat[0];
		p.angelWings = Obj("AngelWings", go);
		p.parent_helmet = Obj("HelmetSlot", go).transform;
		p.parent_shield = Obj("ShieldSlot", go).transform;
		p.parent_boots = Obj("BootsSlot", go).transform;
		p.helmetUpgrades = GearLevels("Helmet");
		p.shieldUpgrades = GearLevels("Shield");
		p.bootsUpgrades = GearLevels("Boots");
		p.bootsAnimation = new List<Animation>();
		p.boots = new List<SkinnedMeshRenderer>();
		p.shadowProjector = Obj("ShadowProjector", go);
		// Unlike the other child objects, the shadow plane is parented to the caller's parent, not
		// to the runner. It does not move with the runner's transform.
		p.shadowPlane = Obj("ShadowPlane", parent);
		return p;
	}

	/// <summary>
	/// The loop runs from 0 to 5 inclusive, giving six prefabs. For "Helmet" that is Helmet0
	/// through Helmet5.
	/// </summary>
	static List<Transform> GearLevels(string name)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i <= 5; i++) list.Add(Prefab(name + i).transform);
		return list;
	}

	/// <summary>
	/// Every line the driver prints goes through here to standard output.
	/// </summary>
	public static void Print(string line)
	{
		Console.Out.WriteLine(line);
	}

	// ---- menus ----

	static MenuController Menus(GameObject root, GameController game, Camera uiCamera, CameraController cameraController)
	{
		GameObject ui = Obj("UI", root);
		MenuController menu = Add<MenuController>(Obj("MenuController", ui));
		// The black-out controller shares the MenuController's object.
		Add<UIBlackoutController>(menu.gameObject);

		// popups and dialogs
		menu.ui_POPUP = Obj("Popup", ui);
		menu.uiLable_PopUp = Label("PopupLabel", menu.ui_POPUP);
		Add<PopUpBtn>(Button("PopupCloseBtn", menu.ui_POPUP));
		menu.ui_POPUP.SetActive(false);
		menu.ui_UPDATE = View(UIViewType.Update, ui);
		// Built inactive. The driver's dialog command reads uiLabel_YesCancel_desc after asking,
		// and prints YesBtn and CancelBtn as the names to press.
		GameObject yesCancel = Obj("YesCancel", ui);
		UIYesCancel yc = menu.ui_YESCANCEL = Add<UIYesCancel>(yesCancel);
		yc.uiLabel_YesCancel_desc = Label("YesCancelDesc", yesCancel);
		yc.uiLabel_Yes = Label("YesLabel", yesCancel);
		yc.uiLabel_No = Label("NoLabel", yesCancel);
		yc.yesButton = Add<UIButtonTween>(Obj("YesBtn", yesCancel));
		yc.cancelButton = Add<UIButtonTween>(Obj("CancelBtn", yesCancel));
		yesCancel.SetActive(false);

		// title
		GameObject title = View(UIViewType.Title, ui);
		GuiButton("PlayBtn", title, GuiEvents.GuiEventType.Play);
		GuiButton("StoreBtn", title, GuiEvents.GuiEventType.Store);
		GuiButton("CharStoreBtn", title, GuiEvents.GuiEventType.CharacterStore);
		GuiButton("CoinsBtn", title, GuiEvents.GuiEventType.IAP);
		Add<VersionNum>(title).uiLabel_VersionNum = Label("VersionLabel", title);
		Add<UILocalizeWithFont>(Add<UISprite>(Obj("TitleLogo", title)).gameObject).key = "title_logo";
		PropertyLabel("TopScoreLabel", title, UIPropertyType.string_TopScore);
		PropertyLabel("OwnedCoinsLabel", title, UIPropertyType.int_OwnedCoins);

		// in game
		GameObject inGame = View(UIViewType.InGame, ui);
		GuiButton("PauseBtn", inGame, GuiEvents.GuiEventType.Pause);
		PropertyLabel("ScoreLabel", inGame, UIPropertyType.string_Score);
		PropertyLabel("CoinsLabel", inGame, UIPropertyType.string_Coins);
		PropertyLabel("DistanceLabel", inGame, UIPropertyType.int_Distance);
		PropertyLabel("MultiplierLabel", inGame, UIPropertyType.string_Multiplier);
		// Each of these buttons is tied through its UIEnable to one bool property.
		Add<UIEnable>(GuiButton("Ahead400Btn", inGame, GuiEvents.GuiEventType.UseAhead1000)).property = UIPropertyType.bool_Boost1000Button;
		Add<UIEnable>(GuiButton("Ahead800Btn", inGame, GuiEvents.GuiEventType.UseAhead2500)).property = UIPropertyType.bool_Boost2500Button;
		Add<UIEnable>(GuiButton("ResurrectBtn", inGame, GuiEvents.GuiEventType.UseResurrect)).property = UIPropertyType.bool_ResurrectButton;
		StaminaBar(inGame, uiCamera);

		// pause and resume
		GameObject pause = View(UIViewType.Pause, ui);
		GuiButton("ResumeBtn", pause, GuiEvents.GuiEventType.Unpause);
		GuiButton("HomeBtn", pause, GuiEvents.GuiEventType.Home);
		GameObject resume = View(UIViewType.Resume, ui);
		// A three-second countdown with no tweens, only the label.
		ResumeCountdownController countdown = Add<ResumeCountdownController>(resume);
		countdown.countDownTweens = new UITweener[0];
		countdown.countDownLabel = Label("CountDownLabel", resume);
		countdown.startSeconds = 3;

		// continue and game over
		GameObject cont = View(UIViewType.Continue, ui);
		GuiButton("ContinueBtn", cont, GuiEvents.GuiEventType.Continue);
		GuiButton("ContinueVideoBtn", cont, GuiEvents.GuiEventType.ContinueVideo);
		GuiButton("DeclineBtn", cont, GuiEvents.GuiEventType.GameOver);
		// The sprite of the continue button, with white set for available and a half-grey colour
		// for unavailable.
		menu.uiss_continueBtn = Add<UISlicedSprite>(Obj("ContinueBtnSprite", cont));
		menu.color_avaliable = Color.white;
		menu.color_unavaliable = new Color(0.5f, 0.5f, 0.5f, 1f);
		PropertyLabel("ContinuePriceLabel", cont, UIPropertyType.string_ContinuePrice);
		// This label starts with fixed text, so Program.Print lists it whenever it is active and
		// enabled. Unlike the buttons above, its UIEnable has reverse set.
		UIEnable noContinue = Add<UIEnable>(Label("NoContinueLabel", cont, "Not enough coins").gameObject);
		noContinue.property = UIPropertyType.bool_HasContinues;
		noContinue.reverse = true;
		QuestionContinueController question = Add<QuestionContinueController>(Obj("Question", cont));
		question.multipleChoiceController = Add<MultipleChoiceController>(question.gameObject);
		question.uiLabel_question = Label("QuestionLabel", question.gameObject);
		question.questionBtns = new List<QuestionBtn>();
		// Three answer buttons, each with its own label and a link back to the question
		// controller, and collected in questionBtns in index order.
		for (int i = 0; i < 3; i++)
		{
			QuestionBtn qb = Add<QuestionBtn>(Button("QuestionBtn" + i, question.gameObject));
			qb.questionContinueController = question;
			qb.uiLabel_ans = Label("AnswerLabel" + i, qb.gameObject);
			question.questionBtns.Add(qb);
		}
		GameObject gameOver = View(UIViewType.GameOver, ui);
		GuiButton("PlayAgainBtn", gameOver, GuiEvents.GuiEventType.Play);
		GuiButton("GameOverHomeBtn", gameOver, GuiEvents.GuiEventType.Home);
		PropertyLabel("FinalScoreLabel", gameOver, UIPropertyType.string_Score);

		// the black-out fades out once, then pops its view
		GameObject blackOut = View(UIViewType.BlackOut, ui);
		// The fade tween starts disabled.
		TweenColor fade = Add<TweenColor>(blackOut);
		fade.duration = 0.5f;
		fade.enabled = false;
		UIButtonTween fadeOnShow = Add<UIButtonTween>(blackOut);
		fadeOnShow.eventReceiver = menu.gameObject;
		fadeOnShow.callWhenFinished = "onBlackOutFinished";
		// When the view is shown, its UIViewComponent sends OnClick to the black-out object
		// itself. That starts the UIButtonTween there without a player press. When it finishes, it
		// calls onBlackOutFinished on the menu object.
		blackOut.GetComponent<UIViewComponent>().eventReceiver = blackOut;
		blackOut.GetComponent<UIViewComponent>().callWhenShown = "OnClick";
		ChangeTheme(ui);
		StoreScenes.Build(ui, menu, uiCamera, game, cameraController);
		return menu;
	}

	/// <summary>
	/// The alert tween, fly-off tweens and add effect all start disabled. Program.Print reports the
	/// slider value and whether the StaminaAlert object is active.
	/// </summary>
	static void StaminaBar(GameObject parent, Camera uiCamera)
	{
		GameObject go = Obj("StaminaBar", parent);
		Add<AudioSource>(go);
		StaminaBar bar = Add<StaminaBar>(go);
		bar.alertStartPercentage = 30;
		bar.alertStartDuration = 1f;
		bar.alertEndDuration = 0.2f;
		bar.alertSound = "stamina_alert";
		bar.alertSound2 = "stamina_alert2";
		bar.alertScale = Add<TweenScale>(Obj("StaminaAlert", go));
		bar.alertScale.enabled = false;
		bar.slider = Add<UISlider>(Obj("StaminaSlider", go));
		// A straight line from (0,0) to (1,1).
		bar.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		bar.duration = 0.5f;
		bar.ui_GAME_Camera = uiCamera;
		bar.flyOff = new List<TweenTransform>();
		bar.flyOffTweenColor = new List<TweenColor>();
		bar.flyOffButtonTween = new List<UIButtonTween>();
		bar.flyOffStart = new List<Transform>();
		bar.flyOffEnd = new List<Transform>();
		bar.flyOffDest = Obj("FlyOffDest", go).transform;
		// Two fly-off icons. Entry i of flyOff, flyOffTweenColor, flyOffButtonTween, flyOffStart
		// and flyOffEnd all belong to FlyOff i, so these lists stay index-aligned.
		for (int i = 0; i < 2; i++)
		{
			GameObject fly = Obj("FlyOff" + i, go);
			TweenTransform tt = Add<TweenTransform>(fly);
			tt.from = Obj("FlyOffStart" + i, go).transform;
			tt.to = Obj("FlyOffEnd" + i, go).transform;
			tt.enabled = false;
			// the icon reaching the bar starts the bar's fill animation
			tt.eventReceiver = go;
			tt.callWhenFinished = "startSliderAnimation";
			TweenColor tc = Add<TweenColor>(fly);
			tc.enabled = false;
			bar.flyOff.Add(tt);
			bar.flyOffTweenColor.Add(tc);
			bar.flyOffButtonTween.Add(Add<UIButtonTween>(fly));
			bar.flyOffStart.Add(tt.from);
			bar.flyOffEnd.Add(tt.to);
		}
		bar.ps_SliderBarStar = Add<ParticleSystem>(Obj("StarEffect", go));
		bar.ps_SliderBarStarLayout = Add<ParticleSystem>(Obj("StarFrameEffect", go));
		bar.addEff = Add<TweenScale>(Obj("AddEffect", go));
		bar.addEff.enabled = false;
	}

	/// <summary>
	/// The controller sits under the UI root, not under the view. The view reaches it by sending
	/// startAnimationsEnd when shown and endAnimationsEnd when hidden.
	/// </summary>
	static void ChangeTheme(GameObject ui)
	{
		GameObject view = View(UIViewType.ChangeTheme, ui);
		ChangeThemeViewController c = Add<ChangeThemeViewController>(Obj("ChangeThemeController", ui));
		UIViewComponent viewComponent = view.GetComponent<UIViewComponent>();
		viewComponent.eventReceiver = c.gameObject;
		viewComponent.callWhenShown = "startAnimationsEnd";
		viewComponent.callWhenHidden = "endAnimationsEnd";
		c.uiView = viewComponent;
		c.themeMarker = new List<UISlicedSprite>();
		c.themeDoterLine = new List<ChangeThemeViewController.doterLinePackage>();
		// Four markers, the same count as the four road themes Build creates. Each marker has
		// three dot objects named Dot{marker}_{dot}, for example Dot2_1.
		for (int i = 0; i < 4; i++)
		{
			GameObject marker = Obj("ThemeMarker" + i, view);
			c.themeMarker.Add(Add<UISlicedSprite>(marker));
			Add<TweenColor>(marker).enabled = false;
			Add<TweenScale>(marker).enabled = false;
			ChangeThemeViewController.doterLinePackage line = new ChangeThemeViewController.doterLinePackage();
			line.doterLine = new List<GameObject>();
			for (int d = 0; d < 3; d++) line.doterLine.Add(Obj("Dot" + i + "_" + d, view));
			c.themeDoterLine.Add(line);
		}
		c.uiLabel_StageGetCoins = Label("StageCoinsLabel", view);
		c.uiLabel_DistanceToNext = Label("DistanceToNextLabel", view);
		c.uiLabel_ThemeName = Label("ThemeNameLabel", view);
		GameObject map = Obj("MapDialog", view);
		TweenScale mapTween = Add<TweenScale>(map);
		// When the map tween finishes, it calls mapTweeningFinish on the map object, which also
		// carries the DialogEventController.
		mapTween.eventReceiver = map;
		mapTween.callWhenFinished = "mapTweeningFinish";
		mapTween.enabled = false;
		Add<DialogEventController>(map);
	}

	// ---- clearing statics between scenes (tests build many scenes in one process) ----

	public static void Reset()
	{
		// Called before each Build. The frame loop is cleared first, so no old components keep
		// receiving frames.
		FrameLoop.Reset();
		// For each static delegate, this drops every handler whose target is a UnityEngine.Object,
		// meaning components of an earlier scene. Handlers with any other target are kept, such as
		// the lambdas in Program.Follow, whose target is a closure object. That is why Follow
		// subscribes only once per process. The loop walks the original invocation list. When the
		// last handler goes, Delegate.Remove yields null, and null is written back.
		foreach (FieldInfo f in StaticDelegates())
		{
			Delegate d = (Delegate)f.GetValue(null);
			if (d == null) continue;
			foreach (Delegate part in d.GetInvocationList())
			{
				if (part.Target is UnityEngine.Object) d = Delegate.Remove(d, part);
			}
			f.SetValue(null, d);
		}
		// read once per process from the save: read it again from this scene's save folder
		RoadTutorialController.LatestTutorialTriggered = PlayerData.currentRoadTutorialProgress;
	}

	// the static delegate fields (events and callbacks) of the game's classes
	public static IEnumerable<FieldInfo> StaticDelegates()
	{
		// Scans every type in the game's assembly for public and private static fields of a
		// delegate type. A field-like event's backing field counts. Generic type definitions are
		// skipped because reading a static field of an open generic type throws.
		foreach (Type t in typeof(GameController).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !t.IsGenericTypeDefinition) yield return f;
	}
}
