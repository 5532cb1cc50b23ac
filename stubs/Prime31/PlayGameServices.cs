// Stand-in for Prime31's Play Game Services plugin (PlayGameServices, GPGManager, GPGLeaderboardTimeScope):
// sign-in always succeeds; scores, leaderboards and achievements are only logged.
using System;
using UnityEngine;

public enum GPGLeaderboardTimeScope
{
	AllTime
}

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;

	internal static void RaiseAuthenticationSucceeded(string playerId)
	{
		if (authenticationSucceededEvent != null)
			authenticationSucceededEvent(playerId);
	}
}

public static class PlayGameServices
{
	static bool signedIn;

	public static void authenticate()
	{
		Debug.Log("PlayGameServices: authenticate");
		signedIn = true;
		GPGManager.RaiseAuthenticationSucceeded("player");
	}

	public static bool isSignedIn()
	{
		return signedIn;
	}

	// Signed out, as a new process starts; tests build many scenes in one.
	public static void ResetForTests()
	{
		signedIn = false;
	}

	public static void signOut()
	{
		Debug.Log("PlayGameServices: signOut");
		signedIn = false;
	}

	public static void submitScore(string leaderboardId, long score)
	{
		Debug.Log("PlayGameServices: submitScore " + leaderboardId + " " + score);
	}

	public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope)
	{
		Debug.Log("PlayGameServices: showLeaderboard " + leaderboardId + " " + timeScope);
	}

	public static void showLeaderboards()
	{
		Debug.Log("PlayGameServices: showLeaderboards");
	}

	public static void showAchievements()
	{
		Debug.Log("PlayGameServices: showAchievements");
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		Debug.Log("PlayGameServices: unlockAchievement " + achievementId);
	}
}
