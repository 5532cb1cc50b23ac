// The start: plays the host's part (Unity, the scene and the player's fingers). It builds the
// scene, then runs the frame loop on commands read from standard input, one a line.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public const float FrameTime = 1f / 30f;

	public static int Main(string[] args)
	{
		Scene scene = Start();
		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			if (!Run(scene, line)) break;
		}
		FrameLoop.Quit();
		FrameLoop.Step(FrameTime);
		return 0;
	}

	// Builds the scene and prints what a player would see change.
	public static Scene Start()
	{
		Scene.Reset();
		// the same road each start, so a command file plays the same run
		string seed = Environment.GetEnvironmentVariable("GAME_SEED");
		UnityEngine.Random.seed = seed != null ? int.Parse(seed) : 1;
		Scene scene = Scene.Build();
		if (!printing) Follow();
		FrameLoop.Step(FrameTime);
		FrameLoop.Step(FrameTime);
		return scene;
	}

	static bool printing;

	// What a player would see change is printed (once per process, tests start many times).
	static void Follow()
	{
		printing = true;
		GameController.OnGameStateChanged += (from, to) => Scene.Print("STATE " + from + " -> " + to);
		// views put on and taken off the stack (loading, popups, not enough coins)
		MenuController.OnViewAdded += v => Scene.Print("VIEW + " + v);
		MenuController.OnViewRemoved += v => Scene.Print("VIEW - " + v);
		// the road-tutorial hints (the scene shows them on the road)
		RoadTutorialController.OnRoadTutorialTriggered += (index, direction) => Scene.Print("HINT " + index + " " + direction);
		// the Facebook leaderboard as it comes back (the game has no view of it)
		FBLeaderboardController.OnScoresGet += list => Scene.Print("FB SCORES " + string.Join(", ", list.ConvertAll(i => i.name + " " + i.score)));
		// floats are shown whole, and a line only when what it shows changes
		System.Collections.Generic.Dictionary<UIPropertyType, string> shown = new System.Collections.Generic.Dictionary<UIPropertyType, string>();
		MenuController.OnPropertyChanged += (type, value) => {
			string text = value is float ? ((float)value).ToString("0") : value.ToString();
			string last;
			if (shown.TryGetValue(type, out last) && last == text) return;
			shown[type] = text;
			Scene.Print("HUD " + type + " = " + text);
		};
	}

	// Runs one command; false ends the run.
	public static bool Run(Scene scene, string line)
	{
		string[] w = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return true;
		Scene.Print("> " + line.Trim());
		switch (w[0])
		{
		case "wait":
			FrameLoop.Run(w.Length > 1 ? float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture) : 1f, FrameTime);
			break;
		case "key":
			Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1] + "Arrow"));
			FrameLoop.Step(FrameTime);
			break;
		case "click":
		case "press":
			GameObject go = Find(w[1], w.Length > 2 ? int.Parse(w[2]) : 0);
			if (go == null)
			{
				Scene.Print("no active object named " + w[1]);
				break;
			}
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (w[0] == "click") go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			FrameLoop.Step(FrameTime);
			break;
		case "send":
			GameObject target = GameObject.Find(w[1].Split(' ')[0]);
			string[] rest = w[2].Split(new char[] { ' ' }, 2);
			if (target == null)
			{
				Scene.Print("no active object named " + w[1]);
				break;
			}
			if (rest.Length > 1) target.SendMessage(rest[0], rest[1]);
			else target.SendMessage(rest[0]);
			FrameLoop.Step(FrameTime);
			break;
		case "dialog":
			// a game script asking yes or cancel: yes sends the method to the object
			string[] ask = w[2].Split(new char[] { ' ' }, 2);
			MenuController.showYesCancelDialog(GameObject.Find(w[1]), ask[0], ask.Length > 1 ? ask[1] : "", "Yes", "Cancel");
			Scene.Print("DIALOG " + scene.menu.ui_YESCANCEL.uiLabel_YesCancel_desc.text + " [YesBtn] [CancelBtn]");
			FrameLoop.Step(FrameTime);
			break;
		case "swipe":
			// a finger put down mid-screen, then moved 100 pixels that way over the next frame
			Vector2 from = new Vector2(Screen.width / 2, Screen.height / 2);
			Vector2 by = w[1] == "Left" ? new Vector2(-100, 0) : w[1] == "Right" ? new Vector2(100, 0)
				: w[1] == "Up" ? new Vector2(0, 100) : new Vector2(0, -100);
			Touch touch = new Touch();
			touch.fingerId = 1;
			touch.position = from;
			touch.phase = TouchPhase.Began;
			Input.SetTouches(touch);
			FrameLoop.Step(FrameTime);
			touch.position = from + by;
			touch.phase = TouchPhase.Moved;
			Input.SetTouches(touch);
			FrameLoop.Step(FrameTime);
			break;
		case "tilt":
			Input.SetAcceleration(new Vector3(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture), 0, 0));
			break;
		case "gui":
			GUI.Press(line.Trim().Substring(4));
			// the labels are drawn before the button acts: the next frame shows its effect
			FrameLoop.Step(FrameTime);
			FrameLoop.Step(FrameTime);
			Scene.Print("GUI " + string.Join(" | ", GUI.lastLabels));
			break;
		case "print":
			Print(scene);
			break;
		case "quit":
			return false;
		default:
			Scene.Print("unknown command: " + w[0]);
			break;
		}
		return true;
	}

	// The index-th active object of that name (0 is the first), as several clones share one name.
	// As NGUI, it skips one whose collider is switched off.
	static GameObject Find(string name, int index)
	{
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
		{
			GameObject go = ((Transform)o).gameObject;
			BoxCollider collider = go.GetComponent<BoxCollider>();
			if (go.name == name && go.activeInHierarchy && (collider == null || collider.enabled) && index-- == 0) return go;
		}
		return null;
	}

	public static void Print(Scene scene)
	{
		GameController g = scene.game;
		Scene.Print("state=" + g.currentGameState
			+ " score=" + g.currentScore
			+ " distance=" + scene.player.distanceTravelled
			+ " coins=" + g.currentCoins
			+ " multiplier=" + g.currentMultiplier
			+ " stamina=" + g._CurrentStamina.ToString("0.0")
			+ " currency=" + PlayerData.currency
			+ " gems=" + PlayerData.gems
			+ " highscore=" + PlayerData.highestScore
			+ " topView=" + scene.menu.GetTopView()
			+ " view=" + scene.menu.currentView);
		// the labels of the views on show
		string labels = "";
		foreach (UIViewComponent v in UnityEngine.Object.FindObjectsOfType(typeof(UIViewComponent)))
		{
			foreach (UILabel l in v.GetComponentsInChildren<UILabel>())
			{
				if (l.enabled && l.gameObject.activeInHierarchy && !string.IsNullOrEmpty(l.text)) labels += " " + l.name + "=" + l.text;
			}
		}
		Scene.Print("labels:" + labels);
		StaminaBar bar = (StaminaBar)UnityEngine.Object.FindObjectOfType(typeof(StaminaBar));
		if (bar != null && bar.gameObject.activeInHierarchy)
		{
			Scene.Print("stamina bar=" + bar.slider.sliderValue.ToString("0.00") + " alert=" + bar.alertScale.gameObject.activeSelf);
		}
		RoadCell cell = scene.player.currentCell;
		if (cell != null)
		{
			Scene.Print("cell=" + cell.type + " heading=" + scene.player.currentDirection
				+ " progress=" + scene.player.cellProgress.ToString("0.00")
				+ " action=" + scene.player.currentAction
				+ " death=" + scene.player.deathReason
				+ " next=" + RoadAhead(cell));
			Scene.Print("runner height=" + (scene.player.transform.position.y - cell.position.y).ToString("0.0")
				+ " boost=" + scene.player.isBoosting + " invisible=" + scene.player.isInvisible
				+ " magnet=" + scene.player.magnetActive
				+ " hud:" + Indicator(scene.game.puBoost) + Indicator(scene.game.puInvis) + Indicator(scene.game.puMagnet));
		}
	}

	// a power-up indicator on the HUD, "(blinking)" once its countdown has started
	static string Indicator(GameObject go)
	{
		if (go == null || !go.activeSelf) return "";
		UITweener tween = go.GetComponent<UITweener>();
		return " " + go.name + (tween != null && tween.enabled ? "(blinking)" : "");
	}

	static string RoadAhead(RoadCell cell)
	{
		string s = "";
		RoadCell c = cell;
		for (int i = 0; i < 4 && c != null; i++)
		{
			c = c.getNext(c.getCellProgressDirection(0.75f, c.direction, c.direction));
			if (c != null) s += c.type + "(" + c.direction + ")"
				+ (c.powerupType != PowerupsController.PowerupType.NONE ? "[" + c.powerupType + "]" : "")
				+ (c.staminaObject != null ? "[Stamina]" : "") + (c.bombObject != null ? "[Bomb]" : "") + " ";
		}
		return s;
	}
}
