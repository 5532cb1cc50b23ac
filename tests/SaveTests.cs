/*
 * Checks what is kept across a restart on the same save folder, and how the XML save helper deals
 * with round trips and bad data. The first test plays a run, buys goods and changes a setting,
 * calls FrameLoop.Quit, then starts again on that folder and reads everything back. The second
 * test writes and reads through ESXMLSerializer and ES2, keyed by LocalSaveConfig.GetSavePath.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
	[Fact]
	public void ProgressPlayedAndBoughtSurvivesQuittingAndStartingAgain()
	{
		string folder = Directory.CreateTempSubdirectory("save-").FullName;
		Scene s = Play.Start(folder);
		Assert.Equal(PlayerData.startingCoins, PlayerData.currency);	// no save yet: the defaults
		Play.DieOnce(s);
		// The boost level is bought in the store with the starting coins.
		Play.Do(s, "click DeclineBtn", "click GameOverHomeBtn", "wait 1", "click StoreBtn", "wait 1", "click PowerupBoost", "click StoreBackBtn", "wait 1");
		int score = PlayerData.highestScore;
		Assert.True(score > 0);
		PlayerData.currency = 5000;	// as from a coin pack
		// Buying Scout spends the 5000 coins just set, which leaves 0 to read back after the
		// restart.
		Play.Do(s, "click CharStoreBtn", "wait 2", "click NextCharBtn", "wait 1", "click BuyCharBtn", "wait 2");
		Assert.Equal("Scout", PlayerData.currentCharacter);
		PlayerData.settingsSoundVolume = 0.25f;	// the game has no settings screen
		// The restart below reads only what the first session left in the folder.
		FrameLoop.Quit();

		s = Play.Start(folder);
		Assert.Equal(0, PlayerData.currency);
		Assert.Equal(1, PlayerData.powerupBoost);
		Assert.Equal(score, PlayerData.highestScore);
		Assert.True(PlayerData.getCharacterUnlocked("Scout"));
		Assert.Equal("Scout", PlayerData.currentCharacter);
		Assert.Equal(0.25f, s.player.audio.volume);
		// EndsWith is used because the label may carry text before the number.
		Assert.EndsWith(score.ToString(), GameObject.Find("TopScoreLabel").GetComponent<UILabel>().text);
		Assert.Equal("0", GameObject.Find("OwnedCoinsLabel").GetComponent<UILabel>().text);
	}

	[Fact]
	public void XmlSavesRoundTripAndMissingOrBrokenDataGivesTheDefault()
	{
		Play.Start();
		// Nothing has been saved under this key yet, so the result is null.
		Assert.Null(ESXMLSerializer.Deserialize<List<EventSave>>("EventSave"));

		List<EventSave> saves = new List<EventSave> { new EventSave { event_id = 7, shownCount = 2 }, new EventSave { event_id = 9 } };
		ESXMLSerializer.Serialize("EventSave", saves);
		string xml = ES2.Load<string>(LocalSaveConfig.GetSavePath("EventSave"));
		// The saved XML has no xsi namespace declaration.
		Assert.DoesNotContain("xmlns:xsi", xml);
		List<EventSave> back = ESXMLSerializer.Deserialize<List<EventSave>>("EventSave");
		Assert.Equal(new[] { 7, 9 }, back.ConvertAll(e => e.event_id));
		Assert.Equal(new[] { 2, 0 }, back.ConvertAll(e => e.shownCount));

		EventUserData user = ESXMLSerializer.DeserializeString<EventUserData>("<EventUserData><user_name>ann</user_name><user_passwd>pw</user_passwd></EventUserData>");
		Assert.Equal("ann", user.user_name);
		Assert.Equal("pw", user.user_passwd);
		// XML cut off in the middle gives null instead of an exception.
		Assert.Null(ESXMLSerializer.DeserializeString<EventUserData>("<EventUserData><user_name>"));
		ES2.Save("not xml", LocalSaveConfig.GetSavePath("EventUserData"));
		// A saved value that is not XML also gives null.
		Assert.Null(ESXMLSerializer.Deserialize<EventUserData>("EventUserData"));
	}
}
