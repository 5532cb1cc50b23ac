// The host's part: the store, character shop and coin-pack views of the scene, built in code.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Scene;

/// <summary>
/// Builds the store, character shop and coin-pack views, plus several small views, all as children
/// of the UI object that Scene.Menus passes in.
/// </summary>
public static class StoreScenes
{
	/// <summary>
	/// A Back button is each view's way out.
	/// </summary>
	static void Back(GameObject parent, string name)
	{
		GuiButton(name, parent, GuiEvents.GuiEventType.Back);
	}

	/// <summary>
	/// The IAP view is built here, and menu.iapBtn gets the continue coin-pack button that Iap
	/// returns. The StoreLoading view has no children. The not-enough-coins view offers a Pack1
	/// button beside its back button.
	/// </summary>
	public static void Build(GameObject ui, MenuController menu, Camera uiCamera, GameController game, CameraController cameraController)
	{
		Store(ui, uiCamera);
		CharacterStore(ui, uiCamera, game, cameraController);
		menu.iapBtn = Iap(ui);
		View(UIViewType.StoreLoading, ui);
		Back(View(UIViewType.Referral, ui), "ReferralBackBtn");
		GameObject notEnoughCoins = View(UIViewType.NotEnoughCoins, ui);
		Back(notEnoughCoins, "NotEnoughCoinsBackBtn");
		IapButton(notEnoughCoins, "NotEnoughCoinsPackBtn", IAPBtn.IAPType.Pack1);
		Back(View(UIViewType.NotEnoughGems, ui), "NotEnoughGemsBackBtn");
	}

	/// <summary>
	/// The power-up rows are buttons directly under the view. StoreController reaches the util
	/// template and grid through its fields.
	/// </summary>
	static void Store(GameObject ui, Camera uiCamera)
	{
		GameObject view = View(UIViewType.Store, ui);
		Back(view, "StoreBackBtn");
		StoreController store = Add<StoreController>(Obj("StoreController", view));
		Add<AudioSource>(store.gameObject);
		store.utilsGrid = Add<UIGrid>(Obj("UtilsGrid", view));
		// The draggable-camera component goes onto the shared UI camera object, not onto the store
		// view.
		store.uiCamera = Add<UIDraggableCamera>(uiCamera.gameObject);

		// The template is flagged as a prefab by hand, because Scene's Prefab helper is private
		// and not reachable through using static.
		GameObject util = Obj("StoreUtil", null);
		util.isPrefab = true;
		StoreUtil storeUtil = Add<StoreUtil>(util);
		Add<UIDragCamera>(util);
		storeUtil.costLabel = Label("Cost", util);
		storeUtil.descLabel1 = Label("Desc1", util);
		Add<UILocalizeWithFont>(storeUtil.descLabel1.gameObject);
		storeUtil.descLabel2 = Label("Desc2", util);
		Add<UILocalizeWithFont>(storeUtil.descLabel2.gameObject);
		storeUtil.quantity = Label("Quantity", util);
		storeUtil.icon = Add<UISprite>(Obj("Icon", util));
		storeUtil.currencyIcon = Add<UISprite>(Obj("CurrencyIcon", util));
		store.utilsPrefab = util;

		PowerupsController.PowerupType[] types = {
			PowerupsController.PowerupType.Boost, PowerupsController.PowerupType.Invisible,
			PowerupsController.PowerupType.Magnet, PowerupsController.PowerupType.MegaCoin };
		foreach (PowerupsController.PowerupType t in types)
		{
			GameObject row = Button("Powerup" + t, view);
			StorePowerup p = Add<StorePowerup>(row);
			p.powerupType = t;
			// Five marker children, power1_B through power5_B, with no components. No field holds
			// them.
			for (int i = 1; i <= 5; i++) Obj("power" + i + "_B", row);
			p.costLabel = Label("Cost", row);
			p.currentDescLabel = Label("CurrentDesc", row);
			Add<UILocalizeWithFont>(p.currentDescLabel.gameObject);
			p.upgradeDescLabel = Label("UpgradeDesc", row);
			Add<UILocalizeWithFont>(p.upgradeDescLabel.gameObject);
			p.currencySprite = Add<UISprite>(Obj("Currency", row));
		}
	}

	/// <summary>
	/// Both shop roots start inactive.
	/// </summary>
	static void CharacterStore(GameObject ui, Camera uiCamera, GameController game, CameraController cameraController)
	{
		GameObject view = View(UIViewType.CharacterStore, ui);
		GameObject go = Obj("CharacterShop", ui);
		CharacterShopController shop = Add<CharacterShopController>(go);
		shop.gameController = game;
		shop.cameraController = cameraController;
		shop.root_UI = Obj("CharShopUI", view);
		shop.root_objects = Obj("CharShopObjects", go);
		shop.root_UI.SetActive(false);
		shop.root_objects.SetActive(false);
		GameObject shopUi = shop.root_UI;
		Back(view, "CharStoreBackBtn");
		// The back button gets a CharacterShopBtn of type Back beside its GuiEvents Back. It is
		// found by the name given just above, so renaming one without the other makes Find return
		// null and this line throw.
		Add<CharacterShopBtn>(view.transform.Find("CharStoreBackBtn").gameObject).characterShopBtnType = CharacterShopBtn.CharacterShopBtnType.Back;

		// One preview runner per charPricing entry, in that order, with no GameController.
		// previewOrder and storeCharacterData share that order, so index i of both is the same
		// character.
		GameCharSceneInfo info = GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo();
		List<string> order = new List<string>();
		List<CharacterShopController.CharacterData> data = new List<CharacterShopController.CharacterData>();
		foreach (CharPricingInfo c in info.charPricing)
		{
			order.Add(c.charType);
			CharacterShopController.CharacterData d = new CharacterShopController.CharacterData();
			d.charType = c.charType;
			d.playerController = Scene.Runner(c.charType, shop.root_objects, null);
			// The skill is the character's index modulo 9. The tenth character (index 9) gets 0
			// again, and the eleventh gets 1.
			d.playerController.skill = (PlayerSkill)(data.Count % 9);
			d.camFocusPoint = Obj("Focus", d.playerController.gameObject).transform;
			d.camFocusPoint_upgrade = Obj("FocusUpgrade", d.playerController.gameObject).transform;
			data.Add(d);
		}
		shop.previewOrder = order.ToArray();
		shop.storeCharacterData = data.ToArray();

		// first-visit tutorial pages
		shop.tutor_UI = Obj("Tutorial", shopUi);
		shop.tutor_Cam = Add<Camera>(Obj("TutorialCamera", go));
		shop.tt_shadowPage = Add<TweenTransform>(Obj("ShadowPage", shop.tutor_UI));
		shop.tt_shadowPage.enabled = false;
		// Three tutorial pages, each with its own next button, under a tutorial root that starts
		// inactive.
		shop.characterStoreTutorData = new CharacterShopController.CharacterStoreTutorData[3];
		for (int i = 0; i < 3; i++)
		{
			CharacterShopController.CharacterStoreTutorData t = new CharacterShopController.CharacterStoreTutorData();
			t.characterTutorPage = Obj("TutorPage" + i, shop.tutor_UI);
			Add<CharacterStoreTutorBtn>(Button("TutorNextBtn" + i, t.characterTutorPage));
			shop.characterStoreTutorData[i] = t;
		}
		shop.tutor_UI.SetActive(false);

		// buying
		GameObject buy = Button("BuyCharBtn", shopUi);
		StoreCharacter storeCharacter = shop.storeCharacter = Add<StoreCharacter>(buy);
		storeCharacter.costLabel = Label("CharCost", buy);
		storeCharacter.iapLabel = Label("CharIAPPrice", buy);
		storeCharacter.uis_coinIcon = Add<UISprite>(Obj("CoinIcon", buy));
		storeCharacter.uis_gemIcon = Add<UISprite>(Obj("GemIcon", buy));
		GameObject invite = Button("InviteBtn", shopUi);
		shop.inviteBtn = Add<StoreInviteBtn>(invite);
		shop.inviteBtn.num = Label("InviteNum", invite);
		shop.freeCoinsBtn = Button("CharStoreFreeCoinsBtn", shopUi);
		Add<IAPBtn>(shop.freeCoinsBtn).iapType = IAPBtn.IAPType.FreeCoinsFromCharStore;
		shop.uiLabel_CharcterPage = Label("CharPageLabel", shopUi);

		// browsing
		GameObject next = Button("NextCharBtn", shopUi);
		Add<CharacterShopBtn>(next).characterShopBtnType = CharacterShopBtn.CharacterShopBtnType.Next;
		shop.nextBtn = Add<UISlicedSprite>(next);
		// Program.Find skips an object whose BoxCollider is disabled, so switching these colliders
		// off also hides the buttons from the click command.
		shop.nextBtnColl = Add<BoxCollider>(next);
		GameObject prev = Button("PrevCharBtn", shopUi);
		Add<CharacterShopBtn>(prev).characterShopBtnType = CharacterShopBtn.CharacterShopBtnType.Previous;
		shop.previousBtn = Add<UISlicedSprite>(prev);
		shop.previousBtnColl = Add<BoxCollider>(prev);
		shop.goBtn = Button("CharStoreGoBtn", shopUi);
		Add<GuiEvents>(shop.goBtn).guiEventType = GuiEvents.GuiEventType.Play;

		// gear upgrades
		shop.upGradeBtn = Button("UpgradePanelBtn", shopUi);
		CharacterStoreUpgradeBtn panelBtn = shop.characterStoreUpgradeBtn = Add<CharacterStoreUpgradeBtn>(shop.upGradeBtn);
		panelBtn.uiBtnTween_DisplayUpgrade = Add<UIButtonTween>(Obj("DisplayUpgradeTween", shop.upGradeBtn));
		panelBtn.uiBtnTween_HideUpgrade = Add<UIButtonTween>(Obj("HideUpgradeTween", shop.upGradeBtn));
		shop.uiLabel_upgrade = Label("UpgradeLabel", shop.upGradeBtn);
		shop.uis_upgrade = Add<UISlicedSprite>(Obj("UpgradeSprite", shop.upGradeBtn));
		shop.uis_lockCharacter = Add<UISlicedSprite>(Obj("LockCharacter", shopUi));
		shop.showLockedSkills = true;
		shop.go_lockAllSkills = Obj("LockAllSkills", shopUi);
		shop.go_lockMagnet = Obj("LockMagnet", shopUi);
		shop.go_lockHelm = Obj("LockHelm", shopUi);
		Label("LockHelmLabel", shop.go_lockHelm);
		shop.go_lockBoots = Obj("LockBoots", shopUi);
		Label("LockBootsLabel", shop.go_lockBoots);
		shop.go_lockShield = Obj("LockShield", shopUi);
		Label("LockShieldLabel", shop.go_lockShield);
		shop.ui_Camera = uiCamera;
		// UICamera is added to the same shared camera object that already carries the store's
		// draggable camera.
		shop.ui_CameraDetector = Add<UICamera>(uiCamera.gameObject);

		// One row per gear type. Each row gets one UpgradeBtn per UpgradeBtnType value, named gear
		// plus type plus "Btn".
		UpgradeBtnController.UtilityType[] gear = {
			UpgradeBtnController.UtilityType.Helmet, UpgradeBtnController.UtilityType.Boots, UpgradeBtnController.UtilityType.Shield };
		shop.upgradeBtnController = new UpgradeBtnController[gear.Length];
		for (int i = 0; i < gear.Length; i++)
		{
			GameObject row = Obj(gear[i] + "Upgrade", shopUi);
			UpgradeBtnController c = shop.upgradeBtnController[i] = Add<UpgradeBtnController>(row);
			c.utilityType = gear[i];
			c.uiLabel_ItemName = Label("ItemName", row);
			c.uiLabel_ItemLv = Label("ItemLv", row);
			c.uiLabel_ItemOnOff = Label("ItemOnOff", row);
			c.uiLabel_ItemPrice = Label("ItemPrice", row);
			c.uiLabel_InfoDesc = Label("InfoDesc", row);
			c.uiLabel_infoTitle = Label("InfoTitle", row);
			c.uis_ItemOnOff = Add<UISlicedSprite>(Obj("OnOffSprite", row));
			c.uis_itemIcon = Add<UISlicedSprite>(Obj("ItemIcon", row));
			c.uis_upgradeIcon = Add<UISlicedSprite>(Obj("UpgradeIcon", row));
			c.uis_coinsIcon = Add<UISlicedSprite>(Obj("CoinsIcon", row));
			c.uis_InfoIcon = Add<UISlicedSprite>(Obj("InfoIcon", row));
			// Six icon suffixes, _0 to _5, the same count as the six gear-level prefabs
			// Scene.GearLevels makes.
			c.itemIconName = new string[] { "_0", "_1", "_2", "_3", "_4", "_5" };
			c.infoDescBox = Add<UISlicedSprite>(Obj("InfoBox", row));
			c.infoCancelBox = Add<BoxCollider>(Obj("InfoCancel", row));
			foreach (UpgradeBtn.UpgradeBtnType t in Enum.GetValues(typeof(UpgradeBtn.UpgradeBtnType)))
			{
				UpgradeBtn b = Add<UpgradeBtn>(Button(gear[i].ToString() + t + "Btn", row));
				b.upgradeBtnController = c;
				b.upgradeBtnType = t;
			}
		}
	}

	/// <summary>
	/// Only types comparing at or below Pack5 get a localized price label. The package id is
	/// "coins" plus the enum's integer value plus one, so a type whose value is 0 gets coins1.
	/// </summary>
	static void IapButton(GameObject parent, string name, IAPBtn.IAPType type)
	{
		GameObject go = Button(name, parent);
		Add<IAPBtn>(go).iapType = type;
		if (type <= IAPBtn.IAPType.Pack5)
		{
			UILabel price = Label(name + "Price", go);
			Add<LocalizedPriceLabel>(price.gameObject).packageID = "coins" + ((int)type + 1);
		}
	}

	/// <summary>
	/// The loop steps through every enum value from Pack1 to Pack5. Each button is named after its
	/// value, for example Pack1Btn, and found again by that name. The free-coins button comes last,
	/// so iapButtons keeps that order.
	/// </summary>
	static IAPBtn Iap(GameObject ui)
	{
		GameObject view = View(UIViewType.IAP, ui);
		Back(view, "IAPBackBtn");
		Add<IAPViewController>(view);
		IAPAllignment align = Add<IAPAllignment>(view);
		List<Transform> buttons = new List<Transform>();
		for (IAPBtn.IAPType t = IAPBtn.IAPType.Pack1; t <= IAPBtn.IAPType.Pack5; t++)
		{
			IapButton(view, t + "Btn", t);
			buttons.Add(view.transform.Find(t + "Btn"));
		}
		IapButton(view, "FreeCoinsBtn", IAPBtn.IAPType.FreeCoinsFromStore);
		buttons.Add(view.transform.Find("FreeCoinsBtn"));
		align.iapButtons = buttons.ToArray();

		// the coin pack the continue prompt hands to GameController when a continue can't be paid
		GameObject cont = Obj("ContinueIAP", ui);
		IapButton(cont, "ContinuePackBtn", IAPBtn.IAPType.Pack1);
		return cont.transform.Find("ContinuePackBtn").GetComponent<IAPBtn>();
	}
}
