/*
 * Tests of the store, the character shop and PurchaseController. They click named buttons or call
 * the purchase methods directly, and take the expected prices from the pricing tables reached
 * through Info, so the checks follow the configured prices. They check what is spent, the levels
 * reached, the price and state labels, which NotEnough view opens, and that nothing is bought when
 * the money falls short or the level is at its maximum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoreTests
{
	/// <summary>
	/// Info fetches the shared scene info again each time it is read.
	/// </summary>
	static GameCharSceneInfo Info { get { return GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo(); } }

	[Fact]
	public void StoreBuysAUtilityAndAPowerupLevelAndReportsNotEnoughCoins()
	{
		Scene s = Play.Start();
		Play.Do(s, "click StoreBtn");
		Assert.Equal(GameController.gameState.store, s.game.currentGameState);
		StoreController store = (StoreController)UnityEngine.Object.FindObjectOfType(typeof(StoreController));

		// the resurrect utility, 2 gems
		Play.Do(s, "click StoreUtil(Clone) 0");
		Assert.Equal(3, PlayerData.gems);
		Assert.Equal(1, PlayerData.utilsResurrect);
		Assert.Equal("1", store.utilsGrid.transform.GetChild(0).GetComponent<StoreUtil>().quantity.text);
		Assert.True(store.audio.isPlaying);

		// the first boost level takes the 500 starting coins; the row shows the next price
		Play.Do(s, "click PowerupBoost");
		Assert.Equal(0, PlayerData.currency);
		Assert.Equal(1, PlayerData.powerupBoost);
		Assert.Equal("1500", GameObject.Find("PowerupBoost").GetComponent<StorePowerup>().costLabel.text);

		// ahead-400 for 1000 coins: not enough
		Play.Do(s, "click StoreUtil(Clone) 1");
		Assert.Equal(UIViewType.NotEnoughCoins, s.menu.GetTopView());
		Assert.Equal(0, PlayerData.utilsAhead1000);
		Play.Do(s, "click NotEnoughCoinsBackBtn");
		// Closing the view leaves no view on top.
		Assert.Equal(UIViewType.None, s.menu.GetTopView());
		Play.Do(s, "click StoreBackBtn");
		Assert.Equal(GameController.gameState.title, s.game.currentGameState);
	}

	[Fact]
	public void CharacterShopTutorialBrowseBuyUpgradeInviteAndBack()
	{
		Scene s = Play.Start();
		PlayerData.currency = 6000;
		Play.Do(s, "click CharStoreBtn", "wait 0.1");
		CharacterShopController shop = CharacterShopController.GetInstance();
		Assert.True(shop.characterStoreTutorData[0].characterTutorPage.activeInHierarchy);
		// A first visit opens the tutorial; the three next clicks close it.
		Play.Do(s, "click TutorNextBtn0", "click TutorNextBtn1", "click TutorNextBtn2");
		Assert.False(shop.tutor_UI.activeSelf);
		Assert.Equal("1/6", shop.uiLabel_CharcterPage.text);
		// On page 1 of 6 both the previous button and its collider are off.
		Assert.False(shop.previousBtn.enabled || shop.previousBtnColl.enabled);

		// helmet: upgrade, switch off, info
		UpgradeBtnController helmet = shop.upgradeBtnController[0];
		// The first helmet level costs 1000 of the 6000 coins; it is equipped, and the next level
		// shows 2,500.
		Play.Do(s, "click HelmetUpgradeBtn");
		Assert.Equal(1, PlayerData.utilsHelmet);
		Assert.Equal(5000, PlayerData.currency);
		Assert.Equal("2,500", helmet.uiLabel_ItemPrice.text);
		Assert.True(PlayerData.isUtilsHelmetEquipied);
		Play.Do(s, "click HelmetEnableBtn", "click HelmetInfoBtn");
		Assert.False(PlayerData.isUtilsHelmetEquipied);
		Assert.Equal("Off", helmet.uiLabel_ItemOnOff.text);
		Assert.True(helmet.uiLabel_InfoDesc.enabled);

		// the locked coin character, bought
		Play.Do(s, "click NextCharBtn");
		Assert.Equal("2/6", shop.uiLabel_CharcterPage.text);
		Assert.True(shop.previousBtn.enabled);
		Assert.Equal("5,000", shop.storeCharacter.costLabel.text);
		Play.Do(s, "click BuyCharBtn");
		Assert.True(PlayerData.getCharacterUnlocked("Scout"));
		Assert.Equal("Scout", PlayerData.currentCharacter);
		Assert.Equal(0, PlayerData.currency);
		// After the purchase the buy button is hidden.
		Assert.False(shop.storeCharacter.gameObject.activeSelf);

		// the in-app character: a store purchase starts, billing answers unpaid
		int loading = 0, failed = 0;
		// The counters count the purchase events and are unsubscribed right after the clicks, so
		// later tests don't count.
		Action onLoading = () => loading++, onFailed = () => failed++;
		PurchaseController.OnPurchaseLoading += onLoading;
		PurchaseController.OnPurchaseFailed += onFailed;
		Play.Do(s, "click NextCharBtn", "click NextCharBtn", "click NextCharBtn", "click BuyCharBtn");
		PurchaseController.OnPurchaseLoading -= onLoading;
		PurchaseController.OnPurchaseFailed -= onFailed;
		Assert.Equal("5/6", shop.uiLabel_CharcterPage.text);
		Assert.Equal(1, loading);
		Assert.True(failed > 0);
		Assert.False(PlayerData.getCharacterUnlocked("Ranger"));
		// A failed purchase leaves no view open.
		Assert.Equal(UIViewType.None, s.menu.GetTopView());

		// the friends character: invite button, no buy button, no next page
		Play.Do(s, "click NextCharBtn");
		Assert.False(shop.storeCharacter.gameObject.activeSelf);
		// The last page turns off both the next button and its collider.
		Assert.False(shop.nextBtn.enabled || shop.nextBtnColl.enabled);
		Play.Do(s, "click InviteBtn");
		Assert.Equal(UIViewType.Referral, s.menu.GetTopView());

		Play.Do(s, "click ReferralBackBtn");
		Assert.Equal(UIViewType.None, s.menu.GetTopView());
		Assert.Equal(GameController.gameState.characterStore, s.game.currentGameState);
		Play.Do(s, "click CharStoreBackBtn", "wait 1.5");
		Assert.Equal(GameController.gameState.title, s.game.currentGameState);
		Assert.False(shop.root_UI.activeSelf);
		Play.Do(s, "click CharStoreBtn", "wait 0.1");
		// The tutorial is not shown again on a later visit.
		Assert.False(shop.tutor_UI.activeSelf);
	}

	[Fact]
	public void RandomIdlesDrawTheDefaultIdleToo()
	{
		Scene s = Play.Start();
		List<string> played = new List<string>();
		PlayerController.OnStartAnimation += played.Add;
		// Eight random draws are expected to include the default idle at least once.
		for (int i = 0; i < 8; i++) s.player.playRandomIdleAnimation();
		PlayerController.OnStartAnimation -= played.Add;
		Assert.Contains("idle", played);
	}

	[Fact]
	public void PricesFollowTheLevelUpToTheMaximum()
	{
		Scene s = Play.Start();
		PlayerData.currency = 100000;
		PlayerData.gems = 100;
		Play.Do(s, "click StoreBtn");
		StorePowerup row = GameObject.Find("PowerupMagnet").GetComponent<StorePowerup>();
		for (int level = 1; level <= 5; level++)
		{
			PowerupMapping m = PowerupMapping.Find(Info.powerupMappings, PowerupsController.PowerupType.Magnet, level);
			// The price label pads to four digits, e.g. a cost of 500 shows as "0500".
			Assert.Equal(m.cost.ToString("D4"), row.costLabel.text);
			int coins = PlayerData.currency, gems = PlayerData.gems;
			Play.Do(s, "click PowerupMagnet");
			Assert.Equal(level, PlayerData.powerupMagnet);
			// Each level is paid only in its mapping's currency; the other currency stays
			// unchanged.
			Assert.Equal(m.currency == CurrencyType.Coin ? m.cost : 0, coins - PlayerData.currency);
			Assert.Equal(m.currency == CurrencyType.Gem ? m.cost : 0, gems - PlayerData.gems);
		}
		// At level 5 the price label is hidden.
		Assert.False(row.costLabel.gameObject.activeSelf);
		int wealth = PlayerData.currency + PlayerData.gems;
		Play.Do(s, "click PowerupMagnet");
		// Neither the click nor a direct buy of level 5 at the maximum spends anything.
		PurchaseController.GetInstance().tryBuyPowerup(PowerupMapping.Find(Info.powerupMappings, PowerupsController.PowerupType.Magnet, 5));
		Assert.Equal(wealth, PlayerData.currency + PlayerData.gems);
		Assert.Equal(5, PlayerData.powerupMagnet);

		Play.Do(s, "click StoreBackBtn", "click CharStoreBtn", "wait 0.1");
		// Gear prices come from the pricing map of the owned character.
		UpgradeMapping[] gear = GameCharSceneSetting.GetGameCharSceneSetting().PricingMaps[Info.ownedChar].upgradeMappings;
		UpgradeBtnController boots = CharacterShopController.GetInstance().upgradeBtnController[1];
		for (int level = 1; level <= 5; level++)
		{
			UpgradeMapping m = UpgradeMapping.Find(gear, UpgradeBtnController.UtilityType.Boots, level);
			// "#,##0" adds thousands separators, e.g. 2500 shows as "2,500".
			Assert.Equal(m.cost.ToString("#,##0"), boots.uiLabel_ItemPrice.text);
			int coins = PlayerData.currency;
			Play.Do(s, "click BootsUpgradeBtn");
			Assert.Equal(level, PlayerData.utilsBoots);
			Assert.Equal(m.cost, coins - PlayerData.currency);
		}
		Assert.Equal("Max Lv", boots.uiLabel_ItemPrice.text);
		wealth = PlayerData.currency + PlayerData.gems;
		Play.Do(s, "click BootsUpgradeBtn");
		Assert.Equal(wealth, PlayerData.currency + PlayerData.gems);
		Assert.Equal(5, PlayerData.utilsBoots);
	}

	[Theory]
	[InlineData("Ahead2500", CurrencyType.Coin, UIViewType.NotEnoughCoins)]
	[InlineData("Resurrect", CurrencyType.Gem, UIViewType.NotEnoughGems)]
	[InlineData("Boost1", CurrencyType.Coin, UIViewType.NotEnoughCoins)]
	[InlineData("Boost5", CurrencyType.Gem, UIViewType.NotEnoughGems)]
	[InlineData("Helmet1", CurrencyType.Coin, UIViewType.NotEnoughCoins)]
	[InlineData("Knight", CurrencyType.Coin, UIViewType.NotEnoughCoins)]
	[InlineData("Mage", CurrencyType.Gem, UIViewType.NotEnoughGems)]
	public void NotEnoughCoinsOrGemsSpendsNothingAndOpensTheNotEnoughView(string item, CurrencyType currency, UIViewType view)
	{
		Scene s = Play.Start();
		PurchaseController p = PurchaseController.GetInstance();
		// For Boost5 the level is set to 4, so the next buy is level 5; every other row starts at
		// 0.
		PlayerData.powerupBoost = item == "Boost5" ? 4 : 0;
		UtilMapping util = Array.Find(Info.utilMappings, m => m.type.ToString() == item);
		// The digit after "Boost" is the level: "Boost1" gives 1.
		PowerupMapping powerup = item.StartsWith("Boost") ? PowerupMapping.Find(Info.powerupMappings, PowerupsController.PowerupType.Boost, item[5] - '0') : null;
		UpgradeMapping upgrade = item == "Helmet1" ? UpgradeMapping.Find(GameCharSceneSetting.GetGameCharSceneSetting().PricingMaps[Info.ownedChar].upgradeMappings, UpgradeBtnController.UtilityType.Helmet, 1) : null;
		// The first mapping found gives the cost; characters are priced by
		// getRequiredPriceForPurchase.
		int cost = util != null ? util.cost : powerup != null ? powerup.cost : upgrade != null ? upgrade.cost : p.getRequiredPriceForPurchase(item);
		// one short of the price in that currency, plenty of the other
		PlayerData.currency = currency == CurrencyType.Coin ? cost - 1 : 100000;
		PlayerData.gems = currency == CurrencyType.Gem ? cost - 1 : 100000;
		// owned adds up every count any of these rows could raise, so one sum catches a purchase
		// of any row.
		Func<int> owned = () => PlayerData.utilsAhead2500 + PlayerData.utilsResurrect + PlayerData.powerupBoost + PlayerData.utilsHelmet
			+ (PlayerData.getCharacterUnlocked("Knight") ? 1 : 0) + (PlayerData.getCharacterUnlocked("Mage") ? 1 : 0);
		int before = owned();

		if (util != null) p.tryBuyUtil(util);
		else if (powerup != null) p.tryBuyPowerup(powerup);
		else if (upgrade != null) Assert.False(p.tryBuyUpgrade(upgrade));
		else p.purchaseCharacter(item);

		Assert.Equal(view, s.menu.GetTopView());
		Assert.Equal(before, owned());
		Assert.Equal(currency == CurrencyType.Coin ? cost - 1 : 100000, PlayerData.currency);
		Assert.Equal(currency == CurrencyType.Gem ? cost - 1 : 100000, PlayerData.gems);
	}

	[Theory]
	[InlineData(PlayerSkill.AllMax, 5, 5, 5)]
	[InlineData(PlayerSkill.HelmMax, 5, 1, 1)]
	[InlineData(PlayerSkill.BootsMax, 1, 5, 1)]
	[InlineData(PlayerSkill.ShieldMax, 1, 1, 5)]
	[InlineData(PlayerSkill.Helm2, 2, 1, 1)]
	[InlineData(PlayerSkill.Boots2, 1, 2, 1)]
	[InlineData(PlayerSkill.Shield2, 1, 1, 2)]
	[InlineData(PlayerSkill.Magnet, 1, 1, 1)]
	public void BuyingACharacterAppliesItsSkillToTheGearLevels(PlayerSkill skill, int helmet, int boots, int shield)
	{
		// Each row sets a skill on the second page's character, Scout, then buys it; every gear
		// level starts at 1. The Max skills raise their gear to 5, the "2" skills to 2, and Magnet
		// leaves all three at 1.
		Scene s = Play.Start();
		PlayerData.currency = 5000;
		PlayerData.utilsHelmet = PlayerData.utilsBoots = PlayerData.utilsShield = 1;
		CharacterShopController.GetInstance().storeCharacterData[1].playerController.skill = skill;
		Play.Do(s, "click CharStoreBtn", "click NextCharBtn", "click BuyCharBtn");
		Assert.True(PlayerData.getCharacterUnlocked("Scout"));
		Assert.Equal(new int[] { helmet, boots, shield }, new int[] { PlayerData.utilsHelmet, PlayerData.utilsBoots, PlayerData.utilsShield });
	}
}
