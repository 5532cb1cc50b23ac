/*
 * Tests of a run and its road cells: some start the game through Play, send clicks, swipes and
 * keys, step frames, and check the game state, heading and death reason; others build one RoadCell
 * with init and call isValidTurnDirection or collide on it directly. Every test calls Play.Start
 * first, even those that only build a cell, so each one begins on an empty save folder with the
 * services reset.
 */
using System;
using UnityEngine;
using Xunit;
using D = RoadCell.cellDirection;
using R = PlayerController.playerCollisionResult;
using T = RoadCell.cellType;

public class RunTests
{
	[Fact]
	public void PlayFromTitleRunsTheRoadUntilADeathAndSavesTheHighScore()
	{
		// A fresh start opens on the title; after the play click and 3 s of frames the run is
		// under way and distance has grown.
		Scene s = Play.Start();
		Assert.Equal(GameController.gameState.title, s.game.currentGameState);
		Play.Do(s, "click PlayBtn", "wait 3");
		Assert.Equal(GameController.gameState.playing, s.game.currentGameState);
		Assert.True(s.player.distanceTravelled > 0);
		Assert.Equal(UIViewType.InGame, s.menu.currentView);

		// no key pressed: the runner dies at the first turn, against the wall
		Play.Until(() => s.game.currentGameState == GameController.gameState.askForContinue);
		// With no input the runner reaches the first turn and dies against the wall, which gives
		// noTurn.
		Assert.Equal(PlayerController.playerCollisionResult.noTurn, s.player.deathReason);
		Play.Do(s, "click DeclineBtn");
		Assert.Equal(GameController.gameState.gameOver, s.game.currentGameState);
		// Declining the continue ends the run; the save folder is empty, so this run's score
		// becomes the highest score and the game count is 1.
		Assert.Equal(s.game.currentScore, PlayerData.highestScore);
		Assert.Equal(1, PlayerData.totalGames);
	}

	[Fact]
	public void SwipesTurnTheRunnerAndWithButtonControlOnlyTheOnScreenButtonsDo()
	{
		// the first turn of the seeded road is a right turn at 2 s
		Scene s = Play.Start();
		// The swipe comes at 2 s, just before the first turn; one more second later the runner
		// heads east.
		Play.Do(s, "click PlayBtn", "wait 2", "swipe Right", "wait 1");
		Assert.Equal(D.east, s.player.currentDirection);

		// swipes begun between the top-left and bottom-right markers (mid-screen here) are not tracked
		s = Play.Start();
		InputController input = InputController.GetInstance();
		// The markers are placed at screen points (300, 300) and (500, 200) at depth 10, so the
		// box spans x 300 to 500 and y 200 to 300.
		input.checkInvalidBounds = true;
		input.TLInvalid = new GameObject("TL").transform;
		input.TLInvalid.position = Camera.main.ScreenToWorldPoint(new Vector3(300, 300, 10));
		input.BRInvalid = new GameObject("BR").transform;
		input.BRInvalid.position = Camera.main.ScreenToWorldPoint(new Vector3(500, 200, 10));
		Play.Do(s, "click PlayBtn", "wait 2", "swipe Right", "wait 1");
		// The swipe is ignored, so the runner dies at the turn as if nothing had been pressed.
		Assert.Equal(R.noTurn, s.player.deathReason);

		// This settings object is shared, and Play.Start does not reset it, so the finally block
		// puts swipe control back for the tests that run after this one.
		GameCharSceneInfo info = GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo();
		info.gameControlType = GameControlType.Button;
		try
		{
			s = Play.Start();
			// With button control neither the arrow key nor a swipe turns the runner.
			Play.Do(s, "click PlayBtn", "wait 2", "key Right", "swipe Right", "wait 1");
			Assert.Equal(R.noTurn, s.player.deathReason);
			s = Play.Start();
			Play.Do(s, "click PlayBtn", "wait 2", "press BtnRight", "wait 1");
			Assert.Equal(D.east, s.player.currentDirection);
		}
		finally
		{
			info.gameControlType = GameControlType.TouchSwipe;
		}
	}

	[Fact]
	public void ATurnPressedACellEarlyIsKeptAndAnInvalidOneStumblesIntoTheChaser()
	{
		Scene s = Play.Start();
		Play.Do(s, "click PlayBtn");
		RoadCell l = null;
		// The lambda stores in l the cell after the current one along its exit and stops when that
		// cell is an L tile, one cell before the turn.
		Play.Until(() => (l = s.player.currentCell.getNext(s.player.currentCell.exitDirection)).type == T.L_Tile);
		// RoadCell.Turn(heading, 1) is matched to the Right key, so the key pressed is the one
		// that leads out of the L tile.
		Play.Do(s, l.exitDirection == RoadCell.Turn(s.player.currentDirection, 1) ? "key Right" : "key Left");
		// Waiting for a cell whose entry equals l's exit means the runner has left the L tile.
		Play.Until(() => s.player.currentCell != l && s.player.currentCell.entryDirection == l.exitDirection);
		Assert.Equal(l.exitDirection, s.player.currentDirection);

		// on a straight before a straight, Left leads nowhere: a stumble, and early in the run the
		// chaser is close enough to catch the runner
		Play.Until(() => s.player.currentCell.type == T.I_Tile && s.player.currentCell.getNext(l.exitDirection).type == T.I_Tile);
		Play.Do(s, "key Left");
		// The death reason is checked straight after the key, with no wait in between.
		Assert.Equal(R.caughtByMonster, s.player.deathReason);
	}

	[Theory]
	[InlineData(T.L_Tile, D.north, D.east, false, "east")]
	[InlineData(T.T_Tile, D.north, D.east, false, "east west")]
	[InlineData(T.T_Tile, D.north, D.west, true, "west")]
	public void ACellLetsTheRunnerOutOnlyWhereItLeads(T type, D entry, D exit, bool branchChosen, string valid)
	{
		Play.Start();
		RoadCell c = new GameObject("cell").AddComponent<RoadCell>();
		// For the T tile with branchChosen false both side exits are valid; once the branch is
		// chosen, only the chosen exit stays valid.
		c.init(type, entry, exit, 0, 0);
		c.branchChosen = branchChosen;
		// Every direction is checked, so the row's string must name exactly the valid exits and no
		// others.
		foreach (D d in Enum.GetValues(typeof(D))) Assert.Equal(valid.Contains(d.ToString()), c.isValidTurnDirection(d));
	}

	[Theory]
	[InlineData(T.I_Tile_Jump, 0.5f, 0f, false, 0f, R.noJumpObstacle)]
	[InlineData(T.I_Tile_Jump, 0.5f, 1f, false, 0f, R.none)]
	[InlineData(T.I_Tile_Jump, 0.4f, 0f, false, 0f, R.none)]
	[InlineData(T.I_Tile_Duck, 0.5f, 0f, false, 0f, R.noDuck)]
	[InlineData(T.I_Tile_Duck, 0.5f, 0f, true, 0f, R.none)]
	[InlineData(T.I_Tile_JumpDuck, 0.5f, 0f, false, 0f, R.noJumpObstacle)]
	[InlineData(T.I_Tile_JumpDuck, 0.5f, 0f, true, 0f, R.none)]
	[InlineData(T.I_Tile_Broken, 0.4f, 0f, false, 0f, R.noJumpGap)]
	[InlineData(T.I_Tile_Broken, 0.55f, 0f, false, 0f, R.noJumpGapAlmost)]
	[InlineData(T.I_Tile_Broken, 0.65f, 0f, false, 0f, R.NoJumpGapOnlyJust)]
	[InlineData(T.I_Tile_Broken, 0.5f, 0.5f, false, 0f, R.none)]
	[InlineData(T.I_Tile_Half_L, 0.5f, 0f, false, 0.3f, R.noLean)]
	[InlineData(T.I_Tile_Half_L, 0.5f, 0f, false, 0.15f, R.noLeanStumble)]
	[InlineData(T.I_Tile_Half_L, 0.5f, 0f, false, -0.3f, R.none)]
	[InlineData(T.I_Tile_Half_R, 0.5f, 0f, false, -0.3f, R.noLean)]
	[InlineData(T.I_Tile_Half_Rear_L, 0.3f, 0f, false, 0.3f, R.none)]
	public void ACellsObstacleKillsOnlyTheRunnerThatDoesNotClearIt(T type, float progress, float height, bool sliding, float lean, R result)
	{
		Play.Start();
		RoadCell c = new GameObject("cell").AddComponent<RoadCell>();
		c.init(type, D.north, D.north, 0, 0);
		// collide gets a window from 0.05 below the row's progress up to it; e.g. a jump tile at
		// 0.5 with height 0 gives noJumpObstacle, but at 0.4 the window ends before the obstacle
		// and gives none.
		Assert.Equal(result, c.collide(progress - 0.05f, progress, height, sliding, lean));
	}

	[Fact]
	public void ABombKillsARunnerThatDoesNotJumpIt()
	{
		Play.Start();
		RoadCell c = new GameObject("cell").AddComponent<RoadCell>();
		c.init(T.I_Tile, D.north, D.north, 0, 0);
		c.bombObject = new GameObject("bomb");
		// Sliding at height 0 does not pass the bomb; height 1 does.
		Assert.Equal(R.hitBomb, c.collide(0.45f, 0.5f, 0f, true, 0f));
		Assert.Equal(R.none, c.collide(0.45f, 0.5f, 1f, false, 0f));
	}

	[Fact]
	public void ProgressPastACellsEdgeIsCarriedOntoTheNextCell()
	{
		Scene s = Play.Start();
		Play.Do(s, "click PlayBtn");
		PlayerController p = s.player;
		RoadCell first = p.currentCell;
		float before = 0;
		int distance = 0;
		// Each frame on the first cell, the lambda records progress and distance, so when the cell
		// changes they hold the last values from that cell.
		Play.Until(() => {
			if (p.currentCell != first) return true;
			before = p.cellProgress;
			distance = p.distanceTravelled;
			return false;
		});
		Assert.Same(first.getNext(first.exitDirection), p.currentCell);
		// The progress left over past the edge is carried onto the new cell; e.g. a last value of
		// 0.98 becomes -0.02 here, and with 0.05 per frame cellProgress is then 0.03.
		Assert.Equal(before - 1f, p.cellProgressLastFrame, 4);
		Assert.Equal(before - 1f + p.playerSpeed * Program.FrameTime, p.cellProgress, 4);
		// Crossing into the next cell adds between 0 and 2 to the distance.
		Assert.InRange(p.distanceTravelled - distance, 0, 2);
	}
}
