/*
 * Checks purchases, restores, promotions, banner ads, takeovers and version notices handled
 * through the Muneris SDK types, reading the outcomes from a single ordered log. The constructor
 * subscribes to Debug.logged and to MenuController's view-added and view-removed events, and
 * Dispose removes the same handlers. xUnit builds a new instance for each test, so every test
 * starts with an empty log. The asserts match the exact text the code writes, the PlayerData
 * balances and the views the menu holds.
 */
using System;
using System.Collections.Generic;
using Muneris;
using Muneris.AppVersionCheck;
using Muneris.BannerAd;
using Muneris.Takeover;
using Muneris.VirtualStore;
using UnityEngine;
using Xunit;

public class IapAnalyticsTests : IDisposable
{
	// every Debug line and every view put on or taken off the stack, in order
	readonly List<string> log = new List<string>();

	public IapAnalyticsTests()
	{
		Debug.logged += onLog;
		MenuController.OnViewAdded += onViewAdded;
		MenuController.OnViewRemoved += onViewRemoved;
	}

	public void Dispose()
	{
		Debug.logged -= onLog;
		MenuController.OnViewAdded -= onViewAdded;
		MenuController.OnViewRemoved -= onViewRemoved;
	}

	void onLog(string kind, string text) { log.Add(text); }
	void onViewAdded(UIViewType v) { log.Add("+" + v); }
	/// <summary>
	/// The back-button block is read at the moment of removal, so "-StoreLoading back blocked"
	/// shows the block was still on when the loading view closed.
	/// </summary>
	void onViewRemoved(UIViewType v) { log.Add("-" + v + (GameController.GetInstance().blockBackBtn ? " back blocked" : "")); }

	bool Logged(string text)
	{
		// This is a substring match over all lines, so a prefix of a longer message is enough.
		return log.Exists(l => l.Contains(text));
	}

	[Fact]
	public void ACoinPackClickShowsLoadingThenTheFailurePopupAndCreditsNothing()
	{
		Scene s = Play.Start();
		int coins = PlayerData.currency, gems = PlayerData.gems;
		Play.Do(s, "click CoinsBtn", "wait 1");
		Assert.Equal(UIViewType.IAP, s.menu.currentView);
		for (int i = 1; i <= 5; i++)
			Assert.Equal("$" + (i - 1) + ".99", MenuTests.Find(s, "Pack" + i + "BtnPrice").GetComponent<UILabel>().text);
		Assert.Equal(101f, MenuTests.Find(s, "Pack1Btn").transform.localPosition.y);
		Assert.Equal(-404f, MenuTests.Find(s, "FreeCoinsBtn").transform.localPosition.y);

		// Clearing here limits the step check to what the Pack2 click produces.
		log.Clear();
		Play.Do(s, "click Pack2Btn");
		// Only loading-view changes, store lines and alert lines are kept: the view opens, the
		// purchase is reported unpaid, the view closes while back is still blocked, and then the
		// failure alert appears.
		List<string> steps = log.FindAll(l => l.Contains("StoreLoading") || l.StartsWith("Muneris VirtualStore") || l.StartsWith("EtceteraAndroid"));
		Assert.Equal(new[] { "+StoreLoading", "Muneris VirtualStore: purchase coins2 not paid", "-StoreLoading back blocked",
			"EtceteraAndroid alert:  | Purchase failed. Please try again later. [OK]" }, steps);
		// Once the alert is up the block is lifted, and neither balance has changed.
		Assert.False(s.game.blockBackBtn);
		Assert.Equal(coins, PlayerData.currency);
		Assert.Equal(gems, PlayerData.gems);

		Play.Do(s, "click FreeCoinsBtn");
		Assert.True(Logged("Muneris AppEvent: offers"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PackButtonsBuyOnlyFromIapOrNotEnoughCoinsAndOnlyAPaidOneClosesIt(bool paid)
	{
		Scene s = Play.Start();
		int coins = PlayerData.currency;
		Play.Do(s, "click ContinuePackBtn");
		// A click on the continue pack button logs no store purchase.
		Assert.False(Logged("Muneris VirtualStore"));

		// Sets whether the purchases in this test are answered as paid.
		VirtualStore.AnswerPaidForTests(paid);
		Play.Do(s, "send MenuController c_addView NotEnoughCoins", "click NotEnoughCoinsPackBtn", "wait 1");
		Assert.True(Logged("Muneris VirtualStore: purchase coins1"));
		// Only a paid answer closes NotEnoughCoins; an unpaid one keeps it open and shows the
		// failure alert, and in both cases the loading view is gone.
		Assert.Equal(!paid, s.menu.ContainsView(UIViewType.NotEnoughCoins));
		Assert.Equal(!paid, Logged("Purchase failed"));
		Assert.False(s.menu.ContainsView(UIViewType.StoreLoading));
		// a paid purchase is credited by the product message that follows it, not by the answer
		Assert.Equal(coins, PlayerData.currency);
	}

	[Fact]
	public void AFedProductMessageCreditsCoins()
	{
		Scene s = Play.Start();
		int coins = PlayerData.currency;
		// A 1000-coin bundle raises both the balance and the menu's owned-coins property straight
		// away, with no frame step.
		Muneris.Muneris.FeedMessage(new ProductMessage("Thanks!", new ProductPackageBundle(new Product("coins"), 1000)));
		Assert.Equal(coins + 1000, PlayerData.currency);
		Assert.Equal(coins + 1000, s.menu.GetProperty(UIPropertyType.int_OwnedCoins));
	}

	[Theory]
	[InlineData("Gem", 7, 7, false)]
	[InlineData("char_ranger", 1, 0, true)]
	[InlineData("coins3", 1, 0, false)]
	public void ARestoreCreditsGemsOrUnlocksTheCharacterOfItsProduct(string productId, int quantity, int gemsAdded, bool ranger)
	{
		Play.Start();
		int coins = PlayerData.currency, gems = PlayerData.gems;
		ProductPackage package = new ProductPackage("restored", 0.99, new ProductPackageBundle(new Product(productId), quantity));
		// Gem credits its quantity, char_ranger unlocks Ranger without adding gems, and coins3
		// credits nothing; coins never change for any of the three.
		VirtualStore.FeedRestore(new List<ProductPackage> { package });
		Assert.Equal(coins, PlayerData.currency);
		Assert.Equal(gems + gemsAdded, PlayerData.gems);
		Assert.Equal(ranger, PlayerData.getCharacterUnlocked("Ranger"));
	}

	// a run ends at the continue prompt; paying with too few coins offers a coin pack, whose failed
	// purchase queues its events while the prompt holds them
	Scene ToContinueWithAFailedPack()
	{
		Scene s = Play.Start();
		// Ten coins cannot cover the 500 continue price.
		PlayerData.currency = 10;
		Play.DieOnce(s);
		Play.Do(s, "click ContinueBtn", "wait 2");
		Assert.True(Logged("Muneris VirtualStore: purchase coins1 not paid"));
		return s;
	}

	[Fact]
	public void QueuedEventsAreSentAfterAViewTransitionAndNotBefore()
	{
		Scene s = ToContinueWithAFailedPack();
		// The pack event is still held while the prompt is up.
		Assert.False(Logged("Muneris AppEvent: @ Pack1"));
		Play.Do(s, "click NotEnoughCoinsBackBtn", "click DeclineBtn", "wait 1");
		Assert.Equal(UIViewType.GameOver, s.menu.currentView);
		// Going back, declining and waiting reaches GameOver, and only then are the pack event and
		// the googleiap failure logged; the text must match exactly, including its double space.
		Assert.True(Logged("Muneris AppEvent: @ Pack1  from askForContinue"));
		Assert.True(Logged("Muneris AppEvent: googleiap: package \"com.example.endlessrunner.coins1\" failed"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PauseOrQuitSendsTheQueueWithoutATransition(bool quit)
	{
		Scene s = ToContinueWithAFailedPack();
		// A quit, or OnApplicationPause(true) sent to every object, flushes the queue within one
		// frame while the state stays at the prompt.
		if (quit) FrameLoop.Quit(); else FrameLoop.SendToAll("OnApplicationPause", true);
		FrameLoop.Step(Program.FrameTime);
		Assert.Equal(GameController.gameState.askForContinue, s.game.currentGameState);
		Assert.True(Logged("Muneris AppEvent: @ Pack1  from askForContinue"));
	}

	[Fact]
	public void TextMessagesPopUpAndAContinueTakeoverEndContinuesTheRun()
	{
		Scene s = Play.Start();
		Muneris.Muneris.FeedMessage(new TextMessage("Double coins today"));
		// A text message shows as an alert and reaches the callback's OnTextMessageReceive.
		Assert.True(Logged("EtceteraAndroid alert:  | Double coins today"));
		Assert.True(Logged("method OnTextMessageReceive"));

		Play.DieOnce(s);
		Play.Do(s, "click ContinueVideoBtn");
		// The video request fails, and the prompt stays up.
		Assert.True(Logged("method OnTakeoverFail"));
		Assert.Equal(GameController.gameState.askForContinue, s.game.currentGameState);
		// the SDK ends the takeovers it showed
		new MunerisCallback().OnTakeoveRequestEnd(new TakeoverEvent("offers"));
		// Only the end of the takeover named "continue" resumes the run; the end of "offers"
		// leaves the prompt in place.
		Assert.Equal(GameController.gameState.askForContinue, s.game.currentGameState);
		new MunerisCallback().OnTakeoveRequestEnd(new TakeoverEvent("continue"));
		Assert.Equal(GameController.gameState.resumeCountDown, s.game.currentGameState);
	}

	[Fact]
	public void APromoIsReportedOnEveryPromoFrequencyThStoreEntry()
	{
		Scene s = Play.Start();
		Play.Do(s, "click StoreBtn", "click StoreBackBtn", "click StoreBtn", "click StoreBackBtn");
		// Two store entries report nothing, even though the store was left in between.
		Assert.False(Logged("Muneris AppEvent: promo"));
		Play.Do(s, "click StoreBtn");
		// The third entry reports promo1 exactly once.
		Assert.Single(log.FindAll(l => l.StartsWith("Muneris AppEvent: promo1")));
	}

	[Fact]
	public void TheFirstGameOverReportsItsPayPerActionGoal()
	{
		Scene s = Play.Start();
		Play.DieOnce(s);
		// Reaching the prompt is not yet a game over, so no PPA line has been logged.
		Assert.False(Logged("PPA: "));
		Play.Do(s, "click DeclineBtn");
		Assert.True(Logged("Muneris AppEvent: PPA: 1"));
	}

	[Fact]
	public void ALoadedBannerShowsOnlyWithNotEnoughCoins()
	{
		Scene s = Play.Start();
		BannerAdView banner = new BannerAdView();
		// The finally block clears the static bannerAdView that this load fills, so later tests
		// start with no banner.
		new MunerisCallback().OnBannerAdLoad(new BannerAdEvent("banners", BannerSize.Size320x50), new BannerAdResponse { BannerAdView = banner });
		try
		{
			Assert.False(banner.IsShown);
			Play.Do(s, "send MenuController c_addView NotEnoughCoins");
			// The banner shows while NotEnoughCoins is open and hides again when that view is
			// left.
			Assert.True(banner.IsShown);
			Play.Do(s, "click NotEnoughCoinsBackBtn");
			Assert.False(banner.IsShown);
		}
		finally { MunerisCallback.bannerAdView = null; }
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ANewVersionReachesInitAndACriticalOneOpensTheUpdateViewAtTheNextStart(bool critical)
	{
		Play.Start();
		NewAppVersion version = new NewAppVersion("2.0", critical);
		AppVersionCheck.FeedNewVersion(version);
		// The version fed to AppVersionCheck is stored on InitController as the same object.
		Assert.Same(version, InitController.GetInstance().newAppVersion);
		Assert.True(Logged("method OnNewVersionAvailable"));
		// Program.Start begins a new scene, which opens the Update view only for a critical
		// version.
		Scene next = Program.Start();
		Assert.Equal(critical, next.menu.ContainsView(UIViewType.Update));
	}
}
