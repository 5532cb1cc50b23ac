using UnityEngine;
using Xunit;

public class RunTests
{
	[Fact]
	public void PlayFromTitleRunsTheRoadUntilADeathAndSavesTheHighScore()
	{
		Scene s = Play.Start();
		Assert.Equal(GameController.gameState.title, s.game.currentGameState);
		Play.Do(s, "click PlayBtn", "wait 3");
		Assert.Equal(GameController.gameState.playing, s.game.currentGameState);
		Assert.True(s.player.distanceTravelled > 0);
		Assert.Equal(UIViewType.InGame, s.menu.currentView);

		// no key pressed: the runner dies at the first turn, against the wall
		Play.Until(() => s.game.currentGameState == GameController.gameState.askForContinue);
		Assert.Equal(PlayerController.playerCollisionResult.noTurn, s.player.deathReason);
		Play.Do(s, "click DeclineBtn");
		Assert.Equal(GameController.gameState.gameOver, s.game.currentGameState);
		Assert.Equal(s.game.currentScore, PlayerData.highestScore);
		Assert.Equal(1, PlayerData.totalGames);
	}
}
