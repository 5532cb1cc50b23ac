/*
 * Checks MenuController's view stack, console commands, property labels, dialogs, localization and
 * theme-change map. Each test starts a scene, drives it with clicks, console messages and frame
 * steps, and then reads the state of objects found by name. Find and Label search the whole
 * hierarchy, and Find is also used by other test classes. Tests that subscribe to static events
 * remove them in finally blocks, and one test scans every static delegate after a scene load.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuTests
{
	// the first object of that name in the scene, shown or hidden
	internal static GameObject Find(Scene s, string name)
	{
		// Passing true includes inactive objects in the search, and null is returned when nothing
		// matches, so Label would then throw.
		foreach (Transform t in s.root.GetComponentsInChildren<Transform>(true))
			if (t.name == name) return t.gameObject;
		return null;
	}

	static UILabel Label(Scene s, string name)
	{
		return Find(s, name).GetComponent<UILabel>();
	}

	[Fact]
	public void ConsoleAddsAndRemovesViewsAndSetsProperties()
	{
		Scene s = Play.Start();
		// Adding Store twice leaves a single entry.
		Play.Do(s, "send MenuController c_addView Store", "send MenuController c_addView Store");
		Assert.Equal(new List<UIViewType> { UIViewType.Store }, s.menu.ownedViews);
		Assert.True(Find(s, "StoreView").activeSelf);
		// Removing the unknown name Nope is ignored, with no error.
		Play.Do(s, "send MenuController c_removeView Store", "send MenuController c_removeView Nope");
		Assert.Empty(s.menu.ownedViews);
		Assert.False(Find(s, "StoreView").activeSelf);

		// c_prop chooses a property and c_val then writes to it; string_TopScore feeds
		// TopScoreLabel.
		Play.Do(s, "send MenuController c_prop string_TopScore", "send MenuController c_val 1234");
		Assert.Equal("1234", Label(s, "TopScoreLabel").text);
		// an unknown name leaves no property chosen: the next value changes nothing
		Play.Do(s, "send MenuController c_prop Nope", "send MenuController c_val 5");
		Assert.Equal("1234", Label(s, "TopScoreLabel").text);

		int coins = PlayerData.currency;
		// A console buy leaves coins unchanged and leaves no loading view behind.
		Play.Do(s, "send PurchaseController c_buy Pack1");
		Assert.Equal(coins, PlayerData.currency);
		Assert.False(s.menu.ContainsView(UIViewType.StoreLoading));
	}

	[Fact]
	public void HudFollowsTheRunAfterTheBlackOut()
	{
		Scene s = Play.Start();
		Play.Do(s, "click PlayBtn");
		Assert.Equal(UIViewType.BlackOut, s.menu.GetTopView());
		// The black-out view is on top right after Play and is gone by 0.6 s.
		Play.Do(s, "wait 0.6");
		Assert.False(s.menu.ContainsView(UIViewType.BlackOut));
		Play.AutoRun(s, 6);
		// The score is zero-padded to eight digits, so 42 shows as "00000042".
		Assert.Equal(s.game.currentScore.ToString("D8"), Label(s, "ScoreLabel").text);
		Assert.Equal(s.menu.GetProperty(UIPropertyType.int_Distance).ToString(), Label(s, "DistanceLabel").text);
		// the distance to the start of the runner's cell
		int perCell = s.settings.roadDistancePerCell;
		// Integer division floors the value, so with 10 per cell and 37 travelled the label shows
		// 37 / 10 * 10 = 30.
		Assert.Equal((s.player.distanceTravelled / perCell * perCell).ToString(), Label(s, "DistanceLabel").text);

		// at the continue prompt the "not enough coins" label (reverse) follows the owned coins
		Play.Until(() => s.game.currentGameState == GameController.gameState.askForContinue);
		Play.Do(s, "wait 0.1");
		Assert.False(Find(s, "NoContinueLabel").activeSelf);
		PlayerData.currency = 0;
		// The label reacts with no frame step between the change and the check.
		Assert.True(Find(s, "NoContinueLabel").activeSelf);
	}

	[Theory]
	[InlineData("YesBtn", GameController.gameState.playing, true, true)]
	[InlineData("CancelBtn", GameController.gameState.title, false, true)]
	[InlineData("PopupCloseBtn", GameController.gameState.title, true, false)]
	public void DialogsAnswered(string button, GameController.gameState state, bool dialogShown, bool popupShown)
	{
		Scene s = Play.Start();
		// The dialog targets PlayBtn's OnClick, so Yes acts like pressing Play, and the popup root
		// is switched on by hand.
		MenuController.showYesCancelDialog(Find(s, "PlayBtn"), "OnClick", "Start a run?", "Yes", "Cancel");
		s.menu.ui_POPUP.SetActive(true);
		Assert.Equal("Start a run?", Label(s, "YesCancelDesc").text);
		Play.Do(s, "click " + button);
		Assert.Equal(state, s.game.currentGameState);
		// Only Cancel deactivates the YesCancel object, and only the close button deactivates the
		// popup root.
		Assert.Equal(dialogShown, Find(s, "YesCancel").activeSelf);
		Assert.Equal(popupShown, s.menu.ui_POPUP.activeSelf);
	}

	[Fact]
	public void StoreLabelsShowEnglishTextWithTheDynamicFonts()
	{
		Scene s = Play.Start();
		Assert.Equal("English", Localization.instance.currentLanguage);
		DevicesLanguageChecking languageChecking = Object.FindObjectOfType<DevicesLanguageChecking>();
		// The English font reference uses the first dynamic replacement and is registered under
		// "English".
		Assert.Same(languageChecking.dynamicFontReplacements[0], languageChecking.fontReferences[0].replacement);
		Assert.Same(languageChecking.fontReferences[0], LocalizedFontSettings.Fonts["English"]);
		Assert.Equal("UI_title_logo_en", Find(s, "TitleLogo").GetComponent<UISprite>().spriteName);
		Assert.Equal("v" + AppConfigController.GetCurrentAppConfig().version, Label(s, "VersionLabel").text);
		Play.Do(s, "click StoreBtn");
		Assert.Equal("Come back to life once after a fall.", Label(s, "Desc2").text);
	}

	[Theory]
	[InlineData("no_such_key", "", "no_such_key")]
	[InlineData("", "Purchase Failed", "Purchase failed. Please try again later.")]
	public void LocalizedLabelWithoutTranslationShowsItsKey(string key, string text, string shown)
	{
		Scene s = Play.Start();
		UILabel label = new GameObject("Label").AddComponent<UILabel>();
		label.text = text;
		label.gameObject.AddComponent<UILocalizeWithFont>().key = key;
		Play.Do(s, "wait 0.1");
		// An untranslated key is shown as it is, while an empty key translates the label's current
		// text as the key.
		Assert.Equal(shown, label.text);
	}

	[Fact]
	public void ALocalizedLabelIsTranslatedAgainWhenTheLanguageChanges()
	{
		Scene s = Play.Start();
		UILabel label = new GameObject("Label").AddComponent<UILabel>();
		label.gameObject.AddComponent<UILocalizeWithFont>().key = "Purchase Failed";
		Play.Do(s, "wait 0.1");
		Localization.instance.languages = new[] { new TextAsset("Purchase Failed = Achat refusé") { name = "French" } };
		Localization.instance.currentLanguage = "French";
		// Replacing the language list and switching to French re-translates the label at once,
		// with no frame step.
		Assert.Equal("Achat refusé", label.text);
	}

	[Fact]
	public void ASceneLoadLeavesNoStaticEventCallingADestroyedObject()
	{
		Scene s = Play.Start();
		Play.Do(s, "click PlayBtn");
		Play.AutoRun(s, 15);
		FrameLoop.LoadScene();
		FrameLoop.Step(Program.FrameTime);
		List<string> left = new List<string>();
		// Every static delegate field is scanned, and any invocation target that is a Unity Object
		// comparing false, meaning destroyed, is recorded as "Type.field -> target type".
		foreach (System.Reflection.FieldInfo f in Scene.StaticDelegates())
			if (f.GetValue(null) is System.Delegate d)
				foreach (System.Delegate part in d.GetInvocationList())
					if (part.Target is Object o && !o) left.Add(f.DeclaringType.Name + "." + f.Name + " -> " + o.GetType().Name);
		Assert.Empty(left);
	}

	[Fact]
	public void ViewStackRules()
	{
		MenuController menu = Play.Start().menu;
		List<UIViewType> added = new List<UIViewType>(), removed = new List<UIViewType>();
		// Delegates made from the same method group on the same list are equal, so the -= calls in
		// finally remove them.
		MenuController.OnViewAdded += added.Add;
		MenuController.OnViewRemoved += removed.Add;
		try
		{
			Assert.True(menu.AddView(UIViewType.Store));
			Assert.True(menu.AddView(UIViewType.IAP));
			Assert.True(menu.AddView(UIViewType.StoreLoading));
			// A view already on the stack is refused, and removing one from the middle succeeds
			// only once.
			Assert.False(menu.AddView(UIViewType.IAP));
			Assert.True(menu.RemoveView(UIViewType.IAP));
			Assert.False(menu.RemoveView(UIViewType.IAP));
			Assert.Equal(UIViewType.StoreLoading, menu.GetTopView());
			menu.PopView();
			menu.PopView();
			menu.PopView();
			// Three pops empty the stack, after which the top view is None.
			Assert.Equal(UIViewType.None, menu.GetTopView());
			Assert.Equal(new[] { UIViewType.Store, UIViewType.IAP, UIViewType.StoreLoading }, added);
			Assert.Equal(new[] { UIViewType.IAP, UIViewType.StoreLoading, UIViewType.Store }, removed);
		}
		finally
		{
			MenuController.OnViewAdded -= added.Add;
			MenuController.OnViewRemoved -= removed.Add;
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ThemeMapAfterAThemeChangeRunsOnItsTimerOrResetsOnLeavingTheRun(bool leave)
	{
		Scene s = Play.Start();
		// Twelve cells per theme bring the first theme change within the 900-frame cap below.
		s.settings.numCellsToSwitchTheme = 12;
		Play.Do(s, "click PlayBtn");
		for (int f = 0; f < 900 && !s.menu.ContainsView(UIViewType.ChangeTheme); f++) Play.AutoRun(s, Program.FrameTime);
		Assert.True(s.menu.ContainsView(UIViewType.ChangeTheme));
		Assert.Equal("Desert Road", Label(s, "ThemeNameLabel").text);
		// Right after the view opens, the markers show theme icons 3 and 4 and the last dot is
		// still hidden.
		Assert.Equal("UI_icon_t3", Find(s, "ThemeMarker1").GetComponent<UISlicedSprite>().spriteName);
		Assert.Equal("UI_icon_t4", Find(s, "ThemeMarker2").GetComponent<UISlicedSprite>().spriteName);
		Assert.False(Find(s, "Dot1_2").activeSelf);
		if (leave)
		{
			// a pause keeps the map, going home resets it
			Assert.True(Find(s, "ThemeMarker1").GetComponent<TweenScale>().enabled);
			// A pause keeps the view open, and going home resets the marker tween, the dot and the
			// repeating dot animation.
			Play.Do(s, "click PauseBtn");
			Assert.True(s.menu.ContainsView(UIViewType.ChangeTheme));
			Play.Do(s, "click HomeBtn");
			Assert.False(s.menu.ContainsView(UIViewType.ChangeTheme));
			Assert.False(Find(s, "ThemeMarker1").GetComponent<TweenScale>().enabled);
			Assert.True(Find(s, "Dot1_2").activeSelf);
			Assert.False(Object.FindObjectOfType<ChangeThemeViewController>().IsInvoking("doterLineAnimation"));
			return;
		}
		// the times (s) at which the last dot, the distance, the coins show and the view goes
		float[] at = { -1, -1, -1, -1 };
		for (float t = Program.FrameTime; t < 3.5f; t += Program.FrameTime)
		{
			Play.AutoRun(s, Program.FrameTime);
			bool[] now = { Find(s, "Dot1_2").activeSelf, Label(s, "DistanceToNextLabel").enabled,
				Label(s, "StageCoinsLabel").enabled, !s.menu.ContainsView(UIViewType.ChangeTheme) };
			// A value below 0 means the event has not been seen yet, so each slot keeps only the
			// first time it turned true.
			for (int i = 0; i < 4; i++) if (now[i] && at[i] < 0) at[i] = t;
		}
		// The last dot shows at 0.1–0.4 s, the distance at about 0.5 s, the coins at about 0.8 s,
		// and the view closes at about 3 s.
		Assert.InRange(at[0], 0.1f, 0.4f);
		Assert.InRange(at[1], 0.48f, 0.6f);
		Assert.InRange(at[2], 0.73f, 0.85f);
		Assert.InRange(at[3], 2.98f, 3.1f);
		// The distance to the next theme is 12 cells times the distance per cell, followed by "M".
		Assert.Equal(s.settings.roadDistancePerCell * 12 + "M", Label(s, "DistanceToNextLabel").text);
	}
}
