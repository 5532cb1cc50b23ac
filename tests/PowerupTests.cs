using UnityEngine;
using Xunit;
using R = PlayerController.playerCollisionResult;

public class PowerupTests
{
	// A run at boost level 2 that takes a boost pickup; gives the distance where the flight began.
	static int Fly(Scene s)
	{
		// At boost level 2 the flight covers about 250 distance units, as checked below.
		PlayerData.powerupBoost = 2;
		Play.Do(s, "click PlayBtn");
		// past the road tutorial and the first cells with coins, gone by when the boost comes
		Play.AutoRun(s, 14);
		int start = s.player.distanceTravelled;
		// The pickup is collected at the runner's own position, so it takes effect at once.
		PowerupsController.GetInstance().powerupCollected(PowerupsController.PowerupType.Boost, s.player.transform.position, 0);
		return start;
	}

	[Fact]
	public void ABoostPickupFliesTheRunnerOverTheRoadForItsLevelsDistanceThenLandsItInvisible()
	{
		Scene s = Play.Start();
		int start = Fly(s);
		Assert.True(s.game.puBoost.activeSelf);
		float top = 0;
		bool turned = false;
		RoadCell.cellDirection heading = s.player.currentDirection;
		Play.Until(() => {
			// This keeps the highest point reached above the cell under the runner.
			top = Mathf.Max(top, s.player.transform.position.y - s.player.currentCell.position.y);
			turned |= s.player.currentDirection != heading;
			return !s.player.isBoosting;
		});
		// over the turns and obstacles ahead, without a key
		Assert.Equal(GameController.gameState.playing, s.game.currentGameState);
		Assert.True(turned);
		// The flight ends between 250 and 255 units after it began, which allows slack for the
		// last frame.
		Assert.InRange(s.player.distanceTravelled - start, 250, 255);
		// The peak must match 0.8 plus flightHeight to one decimal place.
		Assert.Equal(0.8f + s.settings.flightHeight, top, 1);
		Assert.True(s.player.isInvisible);
		Assert.False(s.game.puBoost.activeSelf);
	}

	[Fact]
	public void AStaminaTilePlacedAgainDuringAFlightComesBackDownAndIsTakenAfterTheLanding()
	{
		Scene s = Play.Start();
		int start = Fly(s);
		PowerupsController powerups = PowerupsController.GetInstance();
		Play.Until(() => s.player.distanceTravelled - start >= 200);
		RoadCell cell = s.player.currentCell;
		// This walks at least 8 cells ahead, then on to the first plain I_Tile that holds no
		// stamina and no powerup. The loop has no bound.
		for (int i = 0; i < 8 || cell.type != RoadCell.cellType.I_Tile || cell.staminaObject != null || cell.powerupType != PowerupsController.PowerupType.NONE; i++)
			cell = cell.getNext(cell.exitDirection);
		// placed while flying, lifted at once, taken back and placed again
		powerups.attachStaminaToCell(cell, 10);
		GameObject tile = cell.staminaObject;
		// Releasing the tile and attaching it again must reuse the same object.
		powerups.releaseStamina(cell);
		powerups.attachStaminaToCell(cell, 10);
		Assert.Same(tile, cell.staminaObject);
		PowerupController pickup = tile.GetComponentInChildren<PowerupController>();
		float last = 0;
		// The loop stops once the pickup is hidden, which means it was taken, or after 20 s.
		for (float t = 0; t < 20 && pickup.renderer.enabled; t += Program.FrameTime)
		{
			// Stamina is read before each frame, so the final difference is the gain from the
			// frame that took the tile.
			last = s.game._CurrentStamina;
			Play.AutoRun(s, Program.FrameTime);
		}
		Assert.False(s.player.isBoosting);
		Assert.False(pickup.renderer.enabled);
		Assert.Equal(10, s.game._CurrentStamina - last, 0);
	}

	[Fact]
	public void PowerupsLastTheDistanceOfTheRunsLevel()
	{
		// Setting level 3 for all three gives 350 for boost and invisibility and 250 for the
		// magnet.
		GameController.PowerupBoost = GameController.PowerupInvisibility = GameController.PowerupMagnet = 3;
		Assert.Equal(350, StorePowerup.GetBoostDistance());
		Assert.Equal(350, StorePowerup.GetInvisibilityDistance());
		Assert.Equal(250, StorePowerup.GetMagnetDuration());
	}

	[Fact]
	public void AMagnetPullsInACoinFromWithinItsAttractDistance()
	{
		Scene s = Play.Start();
		Play.Do(s, "click PlayBtn", "wait 1");
		PowerupsController.GetInstance().powerupCollected(PowerupsController.PowerupType.Magnet, s.player.transform.position, 0);
		GameObject coin = new GameObject("Coin");
		coin.AddComponent<MeshRenderer>();
		coin.AddComponent<CoinController>();
		// The coin is placed behind the runner at 0.6 of the attract distance. That is inside the
		// range but off the runner's path, so only the magnet can bring it in.
		coin.transform.position = s.player.transform.position - s.player.transform.forward * s.settings.coinMagnetAttractDistance * 0.6f;
		int coins = s.game.currentCoins;
		Play.Until(() => !coin.renderer.enabled, 2);
		Assert.Equal(coins + 1, s.game.currentCoins);
	}

	[Theory]
	[InlineData(R.noDuck, "helm", true)]
	[InlineData(R.noDuck, "shield", false)]
	[InlineData(R.noJumpObstacle, "shield", true)]
	[InlineData(R.noJumpObstacle, "helm", false)]
	[InlineData(R.hitBomb, "shield", true)]
	[InlineData(R.hitBomb, "boots", true)]
	[InlineData(R.noJumpGap, "boots", true)]
	[InlineData(R.noJumpGapAlmost, "boots", true)]
	[InlineData(R.noJumpGap, "shield", false)]
	[InlineData(R.caughtByMonster, "boots", false)]
	public void GearTakesOnlyTheDeathsItGuardsAgainst(R death, string gear, bool absorbed)
	{
		Scene s = Play.Start();
		Play.Do(s, "click PlayBtn");
		// -1 means no gear of that kind. An absorbed death takes one of the 2 points, leaving 1,
		// while an unabsorbed one leaves 2.
		s.game.HealthHelm = gear == "helm" ? 2 : -1;
		s.game.HealthShield = gear == "shield" ? 2 : -1;
		s.game.HealthBoots = gear == "boots" ? 2 : -1;
		s.player.killPlayer(death);
		Assert.Equal(absorbed ? PlayerController.playerAction.running : PlayerController.playerAction.dying, s.player.currentAction);
		Assert.Equal(absorbed ? 1 : 2, gear == "helm" ? s.game.HealthHelm : gear == "shield" ? s.game.HealthShield : s.game.HealthBoots);
	}

	[Fact]
	public void AShieldAtItsLastHealthPointTakesTheHitAndComesOff()
	{
		Scene s = Play.Start();
		// With a single point, the hit takes the shield to 0 and switches its model off.
		PlayerData.utilsShield = 1;
		Play.Do(s, "click PlayBtn");
		GameObject shield = s.player.parent_shield.GetChild(0).gameObject;
		Assert.Equal(1, s.game.HealthShield);
		Assert.True(shield.activeSelf);
		s.player.killPlayer(R.noJumpObstacle);
		Assert.Equal(PlayerController.playerAction.running, s.player.currentAction);
		Assert.Equal(0, s.game.HealthShield);
		Assert.False(shield.activeSelf);
	}
}
