/*
 * Runs the character store as a singleton. It keys the configured characters by type, previews one
 * at a time in previewOrder order, and keeps the price, paging, lock and upgrade-panel UI in step
 * with the selection. Changes into and out of the store game state open and close it through
 * enableShop. switchCharacter picks the previewed character and calls updateShopPageInfo, which
 * refreshes the widgets. Purchase-dialog events set flags so that returning from a purchase keeps
 * the same character and upgrade panel. On the first visit a paged tutorial runs, and it ends by
 * clearing PlayerData.isFirstTimeInCharStore.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterShopController : MonoBehaviour {

	/// <summary>
	/// One store entry: the type key, the character's scene PlayerController, and the camera
	/// targets for normal and upgrade view.
	/// </summary>
	[System.Serializable]
	public class CharacterData {
		public string charType;
		public PlayerController playerController;
		public Transform camFocusPoint;
		public Transform camFocusPoint_upgrade;
	}

	/// <summary>
	/// One tutorial page; a null characterShadowStart leaves the shadow tween as it was for that
	/// page.
	/// </summary>
	[System.Serializable]
	public class CharacterStoreTutorData {
		public GameObject characterTutorPage;
		public Transform characterShadowStart;
		public Transform characterShadowEnd;
		public TweenTransform tt_tutor;
	}


	public GameController gameController;
	public CameraController cameraController;
	
	public GameObject root_UI;
	public GameObject root_objects;

	public GameObject tutor_UI;
	public Camera tutor_Cam;

	/// <summary>
	/// Sets the paging order and the page counter; a selected type missing from this array gets
	/// position -1 and shows as page 0/N.
	/// </summary>
	public string[] previewOrder;
	public CharacterData[] storeCharacterData;
	public CharacterStoreTutorData[] characterStoreTutorData;
	/// <summary>
	/// Built in Awake from storeCharacterData; with duplicate charType values the last entry wins,
	/// because the indexer overwrites.
	/// </summary>
	private Dictionary<string, CharacterData> _characterData;
	
	private PlayerController _playerController;
	/// <summary>
	/// The previewed type, which may be locked, unlike PlayerData.currentCharacter, which
	/// switchCharacter only sets for unlocked characters.
	/// </summary>
	private string _currentSelectedCharType;
	public bool autoPlayRandomIdleAnimations;

	public StoreCharacter storeCharacter;
	public GameObject freeCoinsBtn;
	public StoreInviteBtn inviteBtn;
	public UILabel uiLabel_CharcterPage;

	public UILabel uiLabel_upgrade;
	public UISlicedSprite uis_upgrade;
	public UISlicedSprite uis_lockCharacter;
	public UpgradeBtnController[] upgradeBtnController;
	public CharacterStoreUpgradeBtn characterStoreUpgradeBtn;
	public UISlicedSprite nextBtn;
	public UISlicedSprite previousBtn;
	public BoxCollider nextBtnColl;
	public BoxCollider previousBtnColl;
	public GameObject upGradeBtn;
	public GameObject goBtn;


	private Color _lockedColor = new Color(0.5f, 0.5f, 0.5f, 1);
	private Color _unlockedColor = new Color(1f, 1f, 1f, 1f);


	/// <summary>
	/// Decides which camera focus updateCameraMode applies, and which of the two tweens
	/// enableUpgradePanel enables.
	/// </summary>
	private bool _isInUpgradePanel;
	
	public Camera ui_Camera;
	public UICamera ui_CameraDetector;
	
	public bool showLockedSkills;
	public GameObject go_lockAllSkills;
	public GameObject go_lockMagnet;
	public GameObject go_lockHelm;
	public GameObject go_lockBoots;
	public GameObject go_lockShield;

	/// <summary>
	/// Set when a purchase dialog opens from the store, so the next enableShop(true) keeps
	/// _currentSelectedCharType and, if the panel was open, reopens the upgrade panel; enableShop
	/// clears both flags at the end of that call.
	/// </summary>
	private bool _isBackFromPurchasePage;
	private bool _isBackFromPurchaseWithUpgradePage;

	public bool inTutorial;
	private int _currentTutorPage;
	public TweenTransform tt_shadowPage;

	private static CharacterShopController _instance;
	/// <summary>
	/// Before Awake has run, this logs an error and returns null.
	/// </summary>
	public static CharacterShopController GetInstance() {
		if (_instance == null) {
			Debug.LogError("CharacterShopController uninitialized");
		}

		return _instance;
	}

	void Awake() {
		
		// The most recently awakened instance replaces any earlier one.
		_instance = this;
		
		
		_characterData = new Dictionary<string, CharacterData>();
		
		foreach (CharacterData c in storeCharacterData) {
			_characterData[c.charType] = c;
		}
		
		// These are static events, so OnDestroy must remove the same handlers, or the delegates
		// would keep calling into a destroyed object.
		addListeners();
	}

	void OnDestroy() {
		removeListeners();
	}


	void addListeners() {
		PurchaseController.OnCharUpgraded += onUtilUpgraded;
		UpgradeBtnController.OnUtilEquiped += onUtilEquiped;
		StoreCharacter.OnPurchasedChar += onPurchasedChar;
		PurchaseController.OnReadyPurchaseChar += onReadyPurchaseChar;
		GameController.OnInPurchaseDialog += onInPurchaseDialog;
		GameController.OnInPurchaseDialogFromCharStore += onInPurchaseDialogFromStore;
		GameController.OnGameStateChanged += onGameStateChanged;
	}

	void removeListeners() {
		PurchaseController.OnCharUpgraded -= onUtilUpgraded;
		UpgradeBtnController.OnUtilEquiped -= onUtilEquiped;
		StoreCharacter.OnPurchasedChar -= onPurchasedChar;
		PurchaseController.OnReadyPurchaseChar -= onReadyPurchaseChar;
		GameController.OnInPurchaseDialog -= onInPurchaseDialog;
		GameController.OnInPurchaseDialogFromCharStore -= onInPurchaseDialogFromStore;
		GameController.OnGameStateChanged -= onGameStateChanged;
	}

	/// <summary>
	/// Acts only on edges into or out of characterStore. On entry, toNormalMode runs after
	/// enableShop, so the camera ends on the normal focus point even when enableShop opened the
	/// upgrade panel.
	/// </summary>
	void onGameStateChanged(GameController.gameState oldState, GameController.gameState newState) {
		
		if (oldState != GameController.gameState.characterStore && newState == GameController.gameState.characterStore) {
			enableShop(true);
			toNormalMode();
		}
		else if (oldState == GameController.gameState.characterStore && newState != GameController.gameState.characterStore) {
			enableShop(false);
		}
	}

	/// <summary>
	/// Upgrading a utility also equips it and shows it on the model, but only while the store is
	/// the current state.
	/// </summary>
	void onUtilUpgraded(UpgradeBtnController.UtilityType utilityType) {
		if (gameController.currentGameState == GameController.gameState.characterStore) {
			enableUtil(utilityType, true);
		}
	}

	void onUtilEquiped(UpgradeBtnController.UtilityType utilityType, bool isEquiped) {
		if (gameController.currentGameState == GameController.gameState.characterStore) {
			enableUtil(utilityType, isEquiped);
		}
	}

	void OnApplicationPause(bool b) {
	}

	void onReadyPurchaseChar() {
		_isBackFromPurchasePage = true;
	}

	/// <summary>
	/// Makes the previewed character current and applies its skill. The Max skills set the matching
	/// utility level to 5, and the 2 skills set it to 2. AllMax sets helmet, boots and shield. Any
	/// other skill leaves the levels as they are. It then plays the activation clip and refreshes
	/// the page, so the lock icons and the upgrade button reflect ownership.
	/// </summary>
	void onPurchasedChar() {
		Debug.Log("current selected Char Type after purchase: " + _currentSelectedCharType);
		
		PlayerData.currentCharacter = _currentSelectedCharType;

		switch (_characterData[_currentSelectedCharType].playerController.skill)
		{
			case PlayerSkill.AllMax:
				PlayerData.utilsHelmet = 5;
				PlayerData.utilsBoots = 5;
				PlayerData.utilsShield = 5;
				break;
			case PlayerSkill.BootsMax:
				PlayerData.utilsBoots = 5;
				break;
			case PlayerSkill.HelmMax:
				PlayerData.utilsHelmet = 5;
				break;
			case PlayerSkill.ShieldMax:
				PlayerData.utilsShield = 5;
				break;
			case PlayerSkill.Boots2:
				PlayerData.utilsBoots = 2;
				break;
			case PlayerSkill.Helm2:
				PlayerData.utilsHelmet = 2;
				break;
			case PlayerSkill.Shield2:
				PlayerData.utilsShield = 2;
			break;
		}

		

		Debug.Log("Player data using current Charactor: " + PlayerData.currentCharacter);
		
		// The activation clip plays first, with a random idle queued behind it.
		_playerController.playRandomAnimation(_playerController.clipsActivated, -1);
		_playerController.playRandomAnimationQueued(_playerController.clipsIdle);
	
		updateShopPageInfo();
	}

	/// <summary>
	/// Only dialogs opened while the store is the current state count; the flag records whether the
	/// upgrade panel was open so enableShop can restore it.
	/// </summary>
	void onInPurchaseDialog(GameController.gameState gs) {
		if (gs == GameController.gameState.characterStore) {
			Debug.Log("On purchase dialog");
			_isBackFromPurchasePage = true;
			_isBackFromPurchaseWithUpgradePage = _isInUpgradePanel;
		}
	}

	void onInPurchaseDialogFromStore() {
		Debug.Log("On purchase dialog from store");
		_isBackFromPurchasePage = true;
		_isBackFromPurchaseWithUpgradePage = _isInUpgradePanel;
	}

	/// <summary>
	/// Stores the equip flag in PlayerData and shows or hides the matching model part. Any utility
	/// type other than helmet, boots or shield changes nothing here, but with enable true the
	/// activation clip still plays.
	/// </summary>
	void enableUtil(UpgradeBtnController.UtilityType utilityType, bool enable) {
		switch(utilityType) {
		case UpgradeBtnController.UtilityType.Helmet:
			PlayerData.isUtilsHelmetEquipied = enable;
			_playerController.enableHelmet(enable);
			break;
		case UpgradeBtnController.UtilityType.Boots:
			PlayerData.isUtilsBootsEquipied = enable;
			_playerController.enableBoots(enable);
			break;
		case UpgradeBtnController.UtilityType.Shield:
			PlayerData.isUtilsShieldEquipied = enable;
			_playerController.enableShield(enable);
			break;
		}

		if (enable) {
			_playerController.playRandomAnimation(_playerController.clipsActivated, -1);
			_playerController.playRandomAnimationQueued(_playerController.clipsIdle);
		}
	}

	/// <summary>
	/// Random idles play only for an unlocked character that is not already playing an alternate
	/// idle.
	/// </summary>
	public void playCharacterRandomIdle() {	
		if (PlayerData.getCharacterUnlocked(_playerController.playerCharacter) && _playerController.isNotPlayingAlternateIdleAnimations()) {
			_playerController.playRandomIdleAnimation();
		}
	}

	/// <summary>
	/// Wraps around: with 3 entries, index 2 goes to index 0. If the current type is not in
	/// previewOrder, nothing happens.
	/// </summary>
	public void switchToNextCharacter() {
		for (int i = 0; i < previewOrder.Length; ++i) {
			if (_currentSelectedCharType == previewOrder[i]) {
				if (i == previewOrder.Length - 1) {
					switchCharacter(previewOrder[0]);
				}
				else {
					switchCharacter(previewOrder[i + 1]);
				}

				break;
			}
		}
	}
	
	/// <summary>
	/// Mirrors switchToNextCharacter: index 0 wraps to the last entry, and a type not in
	/// previewOrder changes nothing.
	/// </summary>
	public void switchToPreviousCharacter() {
		for (int i = 0; i < previewOrder.Length; ++i) {
			if (_currentSelectedCharType == previewOrder[i]) {
				if (i == 0) {
					switchCharacter(previewOrder[previewOrder.Length - 1]);
				}
				else {
					switchCharacter(previewOrder[i - 1]);
				}
				
				break;
			}
		}
	}

	/// <summary>
	/// Both camera modes look up _characterData with the selected type, so a type must have been
	/// chosen by switchCharacter first.
	/// </summary>
	public void toUpgradeMode() {
		cameraController.targetTransform = _characterData[_currentSelectedCharType].camFocusPoint_upgrade;
		cameraController.camMode = CameraController.cameraMode.characterStore_upgrade;
	}

	public void toNormalMode() {
		cameraController.targetTransform = _characterData[_currentSelectedCharType].camFocusPoint;
		cameraController.camMode = CameraController.cameraMode.characterStore;
	}
	
	/// <summary>
	/// Closing hides the tutorial if it is still pending, collapses the upgrade panel, and disables
	/// UI camera input at once, but it leaves the roots active for one more second.
	/// </summary>
	public void enableShop(bool b) {
		if (b) {
			// Cancels the delayed closeShop queued by a close within the last second, which would
			// otherwise deactivate the roots that are being reopened here.
			CancelInvoke("closeShop");
			
			ui_Camera.enabled = true;
			ui_CameraDetector.enabled = true;
			root_objects.SetActive(true);
			root_UI.SetActive(true);
			
			goBtn.SetActive(gameController.isRestartingGame);
			
			// Normally the saved current character is selected again; after a purchase dialog the
			// previewed one is kept, even if it is locked.
			if (!_isBackFromPurchasePage) {
				
				Debug.Log("current character: " + PlayerData.currentCharacter);
				switchCharacter(PlayerData.currentCharacter);
				
			}
			else {
				switchCharacter(_currentSelectedCharType);
			}
			
			// On the first visit the upgrade panel opens and the tutorial starts at page 0.
			// Otherwise the panel opens only on a game restart or when it was open as the purchase
			// dialog launched.
			if (PlayerData.isFirstTimeInCharStore) {
				displayUpgradeWhenLogin();
				
				_currentTutorPage = 0;
				StartCoroutine("startTutorial");
			}
			else if (gameController.isRestartingGame || _isBackFromPurchaseWithUpgradePage) {
				displayUpgradeWhenLogin();
			}
			
			// Cleared so that the next opening behaves normally.
			_isBackFromPurchasePage = false;
			_isBackFromPurchaseWithUpgradePage = false;
		}
		else {
			// The flag is still set only while the tutorial is unfinished, because activeTutor
			// clears it after the last page.
			if (PlayerData.isFirstTimeInCharStore) {
				StopCoroutine("startTutorial");
				tutor_UI.SetActive(false);
				tutor_Cam.enabled = false;
			}
			
			resetUpgrade();
			
			ui_Camera.enabled = false;
			ui_CameraDetector.enabled = false;
			
			// A call to enableShop(true) within this second cancels the deactivation.
			Invoke("closeShop", 1f);
		}
	}

	void closeShop() {
		root_objects.SetActive(false);
		root_UI.SetActive(false);
	}

	/// <summary>
	/// Plays the hide tween and closes the panel only if it is open; otherwise it does nothing.
	/// </summary>
	void resetUpgrade() {		
		if (_isInUpgradePanel) {
			characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.Play(true);
			enableUpgradePanel(false);				
			
			return;
		}
	}

	/// <summary>
	/// For a locked character, enableUpgradePanel clears _isInUpgradePanel again and plays the hide
	/// tween, but toUpgradeMode still moves the camera to the upgrade focus.
	/// </summary>
	void displayUpgradeWhenLogin() {
		_isInUpgradePanel = true;
		
		characterStoreUpgradeBtn.uiBtnTween_DisplayUpgrade.Play(true);
		enableUpgradePanel(true);
		
		toUpgradeMode();
	}

	/// <summary>
	/// updateCameraMode runs last because initStoreUpgradeBtn can change _isInUpgradePanel, which
	/// it reads.
	/// </summary>
	void updateShopPageInfo() {
		updateCharPrice();
		updateNextPreviousPageBtn();
		updateCurrentPageDisplayText();
		updateLockCharacterIcon();
		initStoreUpgradeBtn();
		updateCameraMode();
	}

	void updateCharPrice() {
		storeCharacter.updatePriceBtn(_currentSelectedCharType);
		
		if (inviteBtn != null) {
			inviteBtn.updatePriceBtn(_currentSelectedCharType);
		}
		
		if (freeCoinsBtn != null) {
			// The free-coins button is hidden for characters bought with Friends currency.
			if (GameCharSceneSetting.GetGameCharSceneSetting().getBuyCharCurrencyType(_currentSelectedCharType) == CurrencyType.Friends) {
				freeCoinsBtn.SetActive(false);
			}
			else {
				freeCoinsBtn.SetActive(true);
			}	
		}
	}

	void updateCharUpgradeItem() {
		for (int i = 0; i < upgradeBtnController.Length; ++i) {
			upgradeBtnController[i].initUpgradeBtn();
		}
	}

	/// <summary>
	/// A locked character forces the panel closed whatever b is: both tweens are disabled and the
	/// hide tween plays. For an unlocked character, opening refreshes each upgrade button and
	/// enables only the hide tween, and closing enables only the display tween, so the enabled
	/// tween is the one that reverses the current state.
	/// </summary>
	void enableUpgradePanel(bool b) {
		if (!PlayerData.getCharacterUnlocked(_currentSelectedCharType)) {
			_isInUpgradePanel = false;
			
			characterStoreUpgradeBtn.uiBtnTween_DisplayUpgrade.enabled = false;
			characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.enabled = false;
			characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.Play(true);	
			return;
		}
		
		if (b) {
			_isInUpgradePanel = true;
			
			updateCharUpgradeItem();
			characterStoreUpgradeBtn.uiBtnTween_DisplayUpgrade.enabled = false;
			characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.enabled = true;
		}
		else {
			_isInUpgradePanel = false;
			
			characterStoreUpgradeBtn.uiBtnTween_DisplayUpgrade.enabled = true;
			characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.enabled = false;
		}
	}

	public void toggleUpgradePanel() {
		enableUpgradePanel(!_isInUpgradePanel);
		updateCameraMode();
	}

	void updateCameraMode() {
		if (_isInUpgradePanel) {
			toUpgradeMode();	
		}
		else {
			toNormalMode();
		}
	}

	/// <summary>
	/// For an unlocked character the button is clickable and at full colour, and the panel is
	/// re-applied in its current state. For a locked one it is greyed out and not clickable, and an
	/// open panel is hidden with its tween.
	/// </summary>
	void initStoreUpgradeBtn() {
		upGradeBtn.SetActive(PlayerData.getCharacterUnlocked(_currentSelectedCharType));
		
		if (PlayerData.getCharacterUnlocked(_currentSelectedCharType)) {
			characterStoreUpgradeBtn.canClick = true;
			uiLabel_upgrade.color = _unlockedColor;
			uis_upgrade.color = _unlockedColor;
			
			enableUpgradePanel(_isInUpgradePanel);
		}
		else {
			characterStoreUpgradeBtn.canClick = false;
			uiLabel_upgrade.color = _lockedColor;
			uis_upgrade.color = _lockedColor;
			
			if (_isInUpgradePanel) {
				characterStoreUpgradeBtn.uiBtnTween_HideUpgrade.Play(true);
				enableUpgradePanel(false);		
				
				return;
			}
			
			// Reached only for a locked character with the panel closed, so enableUpgradePanel
			// takes its locked branch and disables both tweens.
			enableUpgradePanel(_isInUpgradePanel);
		}
	}

	/// <summary>
	/// Hides the lock markers, though the skill markers are reset only when showLockedSkills is
	/// true. Then, for a locked character, it shows the single marker for its skill; the label
	/// tells Max Lv from Lv 2. PlayerSkill.None shows the generic lock sprite, and an unlocked
	/// character shows nothing.
	/// </summary>
	void updateLockCharacterIcon() {
		uis_lockCharacter.gameObject.SetActive(false);

		if (showLockedSkills) {
			go_lockAllSkills.SetActive(false);
			go_lockBoots.SetActive(false);
			go_lockHelm.SetActive(false);
			go_lockShield.SetActive(false);
			go_lockMagnet.SetActive(false);
		}

		if (!PlayerData.getCharacterUnlocked(_currentSelectedCharType)) {
			switch (_characterData[_currentSelectedCharType].playerController.skill)
			{
				case PlayerSkill.AllMax:
					go_lockAllSkills.SetActive(true);
					break;
				case PlayerSkill.BootsMax:
					go_lockBoots.SetActive(true);
					go_lockBoots.GetComponentInChildren<UILabel>().text = "Max Lv";
					break;
				case PlayerSkill.HelmMax:
					go_lockHelm.SetActive(true);
					go_lockHelm.GetComponentInChildren<UILabel>().text = "Max Lv";
					break;
				case PlayerSkill.ShieldMax:
					go_lockShield.SetActive(true);
					go_lockShield.GetComponentInChildren<UILabel>().text = "Max Lv";
					break;
				case PlayerSkill.Magnet:
					go_lockMagnet.SetActive(true);
					break;
				case PlayerSkill.Boots2:
					go_lockBoots.SetActive(true);
					go_lockBoots.GetComponentInChildren<UILabel>().text = "Lv 2";
					break;
				case PlayerSkill.Helm2:
					go_lockHelm.SetActive(true);
					go_lockHelm.GetComponentInChildren<UILabel>().text = "Lv 2";
					break;
				case PlayerSkill.Shield2:
					go_lockShield.SetActive(true);
					go_lockShield.GetComponentInChildren<UILabel>().text = "Lv 2";
					break;
				case PlayerSkill.None:
					uis_lockCharacter.gameObject.SetActive(true);
				break;
			}
			return;
		}
	}

	/// <summary>
	/// Paging buttons do not wrap, unlike the switch methods. With 4 characters at position 3,
	/// previous is shown and next is hidden. The sprite and the collider are toggled together, so a
	/// hidden button cannot be clicked.
	/// </summary>
	void updateNextPreviousPageBtn() {
		#region prev

		
		bool showPrev = getCurrentCharacterPos() != 0;
		
		previousBtn.enabled = showPrev;
		previousBtnColl.enabled = showPrev;

		#endregion prev

		#region next

		bool showNext = getCurrentCharacterPos() < getTotalCharactersInStore() - 1;
		
		nextBtn.enabled = showNext;
		nextBtnColl.enabled = showNext;

		#endregion next
	}

	void updateCurrentPageDisplayText() {
		// Position 0 of 4 characters reads "1/4".
		uiLabel_CharcterPage.text = (getCurrentCharacterPos() + 1).ToString() + "/" + getTotalCharactersInStore().ToString();
	}

	/// <summary>
	/// Linear search; returns -1 when the selected type is not in previewOrder.
	/// </summary>
	public int getCurrentCharacterPos() {
		for (int i = 0; i < previewOrder.Length; ++i) {
			if (_currentSelectedCharType == previewOrder[i]) {
				return i;
			}
		}

		return -1;
	}

	public int getTotalCharactersInStore() {
		return previewOrder.Length;
	}

	public string getCurrentPlayerCharacters() {
		return _currentSelectedCharType;
	}

	/// <summary>
	/// An unregistered type falls back to the owned character from GameCharSceneSetting if that one
	/// is registered; otherwise it returns with nothing changed. Choosing an unlocked character
	/// also makes it PlayerData.currentCharacter, so paging through owned characters changes the
	/// saved selection.
	/// </summary>
	void switchCharacter(string charType) {
		if (!_characterData.ContainsKey(charType)) {
			Debug.LogWarning("character not registered to shop: " + charType);
			
			// The recursion ends because the inner call receives a key already confirmed to be
			// registered.
			if (_characterData.ContainsKey(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().ownedChar)) {
				switchCharacter(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().ownedChar);		
			}
			
			return;
		}
		
		if (PlayerData.getCharacterUnlocked(charType)) {
			PlayerData.currentCharacter = charType;
		}

		_currentSelectedCharType = charType;

		_playerController = _characterData[charType].playerController;
		_playerController.autoRandomPlayIdle = autoPlayRandomIdleAnimations;
		
		_playerController.enableWings(false);
		
		// Only the current character shows its equipped upgrades; any other preview has its boots,
		// helmet and shield removed.
		if (PlayerData.currentCharacter == charType) {
			_playerController.checkAndEnableUpgrades();
		}
		else {
			_playerController.enableBoots(false);
			_playerController.enableHelmet(false);
			_playerController.enableShield(false);
		}
		
		_playerController.playRandomAnimation(_playerController.clipsActivated, -1); // it should stay last forever		
		
		updateShopPageInfo();
	}

	//tutorial :
	IEnumerator startTutorial() {
		// Started by name so that enableShop can stop it with StopCoroutine(string). It waits one
		// frame after activating tutor_UI, then shows the page and enables the tutorial camera.
		inTutorial = true;
		tutor_UI.SetActive(true);
		
		yield return null;
		
		initTutor();
		tutor_Cam.enabled = true;
	}
	
	void initTutor() {
		activeTutor(_currentTutorPage);
	}
	
	/// <summary>
	/// Hides every tutorial page and the shadow tween object.
	/// </summary>
	void disableTutor() {
		for (int i = 0; i < characterStoreTutorData.Length; ++i) {
			CharacterStoreTutorData charTutor = characterStoreTutorData[i];
			charTutor.characterTutorPage.SetActive(false);
			
			if (tt_shadowPage.gameObject.active) {
				tt_shadowPage.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// A page past the end finishes the tutorial: it hides the tutorial UI and camera and clears
	/// inTutorial and the first-visit flag so the tutorial does not run again. With 3 pages, page 3
	/// ends it. Otherwise only the requested page is shown and its tween restarts.
	/// </summary>
	void activeTutor(int page) {
		if (page >= characterStoreTutorData.Length) {
			tutor_UI.SetActive(false);
			tutor_Cam.enabled = false;
			inTutorial = false;
			PlayerData.isFirstTimeInCharStore = false;
			
			return;
		}
		
		for (int i = 0; i < characterStoreTutorData.Length; ++i) {
			CharacterStoreTutorData charTutor = characterStoreTutorData[i];
			charTutor.characterTutorPage.SetActive(i == page);
			
			if (i == page && charTutor.tt_tutor != null) {
				charTutor.tt_tutor.Reset();
				charTutor.tt_tutor.Play(true);
			}
		}
		
		CharacterStoreTutorData pageTutor = characterStoreTutorData[page];
		
		// A page without a shadow start leaves the shadow as it was, so it can stay visible from
		// an earlier page.
		if (pageTutor.characterShadowStart != null) {
			if (!tt_shadowPage.gameObject.active) {
				tt_shadowPage.gameObject.SetActive(true);
			}

			tt_shadowPage.from = pageTutor.characterShadowStart;
			tt_shadowPage.to = pageTutor.characterShadowEnd;
			tt_shadowPage.Reset();
			tt_shadowPage.Play(true);
		}
	}
	
	/// <summary>
	/// Called by the tutorial button; each click shows the next page or finishes the tutorial.
	/// </summary>
	public void clickedTutorNextPage() {
		_currentTutorPage += 1;
		activeTutor(_currentTutorPage);
	}
}
