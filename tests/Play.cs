// Test support: starts the game as the example does, on a fresh save folder, and drives it.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	// A new start on an empty save folder (or on the given one, to test a restart).
	public static Scene Start(string saveFolder = null)
	{
		Application.persistentDataPath = saveFolder ?? Directory.CreateTempSubdirectory("game-").FullName;
		Muneris.Muneris.ResetForTests();
		PlayGameServices.ResetForTests();
		return Program.Start();
	}

	public static void Do(Scene scene, params string[] commands)
	{
		foreach (string c in commands) Program.Run(scene, c);
	}

	// A new run that ends against the wall of the first turn, at the continue prompt.
	public static void DieOnce(Scene scene)
	{
		Do(scene, "click PlayBtn");
		Until(() => scene.game.currentGameState == GameController.gameState.askForContinue);
	}

	// Runs frames until the condition holds, or fails after the given game time.
	public static void Until(Func<bool> condition, float seconds = 30f)
	{
		for (float t = 0; t < seconds; t += Program.FrameTime)
		{
			if (condition()) return;
			FrameLoop.Step(Program.FrameTime);
		}
		Assert.True(condition(), "condition not reached in " + seconds + " s");
	}

	// Steers the runner through the road ahead: turns where the road turns, jumps, ducks and leans
	// where the cell asks for it. Stops at the first death.
	public static void AutoRun(Scene scene, float seconds)
	{
		for (float t = 0; t < seconds && scene.game.currentGameState == GameController.gameState.playing; t += Program.FrameTime)
		{
			PlayerController p = scene.player;
			RoadCell cell = p.currentCell;
			if (p.currentAction == PlayerController.playerAction.running && cell != null)
			{
				RoadCell.cellDirection exit = cell.getCellProgressDirection(0.75f, p.currentDirection, p.pendingDirection);
				if (!cell.isValidTurnDirection(p.pendingDirection) && p.cellProgress > 0.2f)
				{
					Input.PressKey(TurnKey(p.currentDirection, cell));
				}
				else if (p.cellProgress > 0.12f && p.cellProgress < 0.28f)
				{
					if (cell.type == RoadCell.cellType.I_Tile_Jump || cell.type == RoadCell.cellType.I_Tile_Broken) Input.PressKey(KeyCode.UpArrow);
					if (cell.type == RoadCell.cellType.I_Tile_Duck || cell.type == RoadCell.cellType.I_Tile_JumpDuck) Input.PressKey(KeyCode.DownArrow);
				}
			}
			FrameLoop.Step(Program.FrameTime);
		}
	}

	static KeyCode TurnKey(RoadCell.cellDirection heading, RoadCell cell)
	{
		RoadCell.cellDirection left = (RoadCell.cellDirection)(((int)heading + 3) % 4);
		return cell.isValidTurnDirection(left) ? KeyCode.LeftArrow : KeyCode.RightArrow;
	}
}
