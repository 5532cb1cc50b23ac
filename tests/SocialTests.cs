/*
 * Tests of the Facebook leaderboard and the Google Play Games buttons against the service stubs
 * that Play.Start resets. The constructor subscribes to Debug.logged and to the leaderboard's
 * score event, and Dispose unsubscribes; xUnit builds a new instance for each test, so log and
 * scores start empty every time. The tests check pending score posts, the order and filtering of
 * the scores, and the order of sign-in and submit calls.
 */
using System;
using System.Collections.Generic;
using Muneris.Facebook;
using UnityEngine;
using Xunit;

public class SocialTests : IDisposable
{
	/// <summary>
	/// Every logged text is kept here; each test filters it by prefix.
	/// </summary>
	readonly List<string> log = new List<string>();
	List<string> scores;

	public SocialTests()
	{
		Debug.logged += onLog;
		FBLeaderboardController.OnScoresGet += onScoresGet;
	}

	public void Dispose()
	{
		Debug.logged -= onLog;
		FBLeaderboardController.OnScoresGet -= onScoresGet;
	}

	void onLog(string kind, string text) { log.Add(text); }
	/// <summary>
	/// Scores are kept as "name score" strings, in the order the event gives them.
	/// </summary>
	void onScoresGet(List<FBLeaderboardController.ScoreInfo> list) { scores = list.ConvertAll(i => i.name + " " + i.score); }

	static void RunToGameOver(Scene s)
	{
		Play.DieOnce(s);
		Play.Do(s, "click DeclineBtn");
	}

	[Fact]
	public void AHighScoreLoggedOutIsPostedWhenTheLeaderboardLogsInAndComesBackSorted()
	{
		Scene s = Play.Start();
		RunToGameOver(s);
		int best = PlayerData.highestScore;
		Assert.True(best > 0);
		// The score was made while logged out, so it is kept as pending.
		Assert.Equal(best, PlayerData.pendToPostHighestScore);

		// Asking for the scores logs in, posts the pending score and clears it.
		Play.Do(s, "send FBLeaderboard getScores", "wait 1");
		Assert.True(Facebook.IsLoggedIn());
		Assert.Equal(0, PlayerData.pendToPostHighestScore);
		Assert.Contains("Test Player " + best, scores);
		List<string> sorted = new List<string>(scores);
		// Sorts a copy by the number after the last space, in descending order; int.Parse accepts
		// the leading space. Equality means the list already came sorted.
		sorted.Sort((a, b) => int.Parse(b.Substring(b.LastIndexOf(' '))).CompareTo(int.Parse(a.Substring(a.LastIndexOf(' ')))));
		Assert.Equal(sorted, scores);
	}

	[Fact]
	public void APendingScoreIsPostedOnLoginAndEachLoggedInHighScoreIsPostedAtOnce()
	{
		Scene s = Play.Start();
		GameController.OnNewHighscore(100);
		Assert.Equal(100, PlayerData.pendToPostHighestScore);

		// a log-in without a leaderboard asked for posts the pending score
		FBLeaderboardController.GetInstance().init(FBLeaderboardController.AfterTokenFetchAction.NULL);
		Play.Do(s, "wait 0.1");
		Assert.Equal(0, PlayerData.pendToPostHighestScore);

		// logged in, one post after another: none is kept pending
		foreach (int score in new[] { 200, 300 })
		{
			GameController.OnNewHighscore(score);
			Assert.Equal(0, PlayerData.pendToPostHighestScore);
			Play.Do(s, "wait 0.1");
		}
		// the leaderboard asked for while a post is under way comes once it is done
		GameController.OnNewHighscore(400);
		// The request for scores is made while the 400 post is under way; the list that arrives
		// then has it.
		Play.Do(s, "send FBLeaderboard getScores", "wait 0.1");
		Assert.Contains("Test Player 400", scores);
	}

	[Fact]
	public void OnlyThisAppsScoresAreListedAndEachPlayersFailedThumbnailIsLogged()
	{
		Scene s = Play.Start();
		Facebook.FeedScore("100000000000005", "Friend Dan", 500, Facebook.AppNamespace);
		Facebook.FeedScore("100000000000006", "Friend Eve", 1000, "othergame");
		Play.Do(s, "send FBLeaderboard getScores", "wait 0.1");
		// The score filed under another namespace (Eve's 1000) is left out; Ann and Bob come from
		// the stub's own data.
		Assert.Equal(new[] { "Friend Dan 500", "Friend Ann 150", "Friend Bob 20" }, scores);
		// One thumbnail error is logged for each of the three listed players.
		Assert.Equal(3, log.FindAll(l => l.StartsWith("www error: ")).Count);
	}

	[Fact]
	public void GoogleButtonsSignInShowLeaderboardAndAchievementsAndARunIsSubmitted()
	{
		Scene s = Play.Start();
		// The mission flag saved here is what makes achievement_01 unlock after sign-in.
		ES2.Save(true, LocalSaveConfig.GetSavePath("mission_Run500"), LocalSaveConfig.ES2Config);
		// signed out, the achievements button does nothing; the leaderboard one signs in first
		Play.Do(s, "click GoogleAchievement", "click GoogleLeaderBoard", "click GoogleAchievement");
		RunToGameOver(s);
		// Substring(18) removes the "PlayGameServices: " prefix, which is 18 characters long.
		Assert.Equal(new[] {
			"authenticate",
			"unlockAchievement achievement_01",
			"showLeaderboard leaderboard_score AllTime",
			"showAchievements",
			"submitScore leaderboard_score " + PlayerData.highestScore,
			"submitScore leaderboard_distance " + s.player.distanceTravelled,
		}, log.FindAll(l => l.StartsWith("PlayGameServices: ")).ConvertAll(l => l.Substring(18)));
	}
}
