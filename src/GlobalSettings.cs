using UnityEngine;
using System;

/// <summary>
/// Tuning values of a run. Speeds are in road cells per second; times in seconds at the start
/// speed; distances and heights in world units.
/// </summary>
public class GlobalSettings : MonoBehaviour {

	public static Action<float> StaminaPerGameChanged;

	private static GlobalSettings _instance;

	// road
	public float cellSize = 4f;
	public int roadDistancePerCell = 10;
	public int numCellsToSwitchTheme = 50;

	// runner speed
	public float playerSpeedStart = 2.5f;
	public float playerSpeedMax = 4.5f;
	public float playerSpeedIncrement = 0.02f;
	public bool playerSpeedUseLerp = false;
	public float playerSpeedLerp = 10f;
	public float playerBoostingSpeed = 6f;
	public float playerStumbleSlowFactor = 1.5f;

	// runner actions
	public float playerJumpTime = 0.6f;
	public float playerJumpHeight = 1.5f;
	public bool hasPlayerDefaultJumpCurve = false;
	public AnimationCurve playerDefaultJumpCurve;
	public float playerDuckTime = 0.7f;
	public float playerStumbleTime = 1f;
	public float playerCameraWobbleFactor = 1f;
	public float playerTiltSensitivity = 5f;

	// chaser jump and duck rates (per second)
	public float playerSpeedJump = 2f;
	public float playerSpeedDuck = 1.5f;
	public bool noChaserDeaths = false;

	// boost flight
	public bool flightMode = true;
	public float flightHeight = 3f;
	public float _playerFlightLerp = 5f;
	public float _coinFlightLerp = 5f;

	// coins (the collect distances are compared with squared distances)
	public float coinCollectDistance = 0.6f;
	public float coinMagnetCollectDistance = 1.5f;
	public float coinMagnetAttractDistance = 16f;

	// power-ups and stamina
	public float powerupAppearChance = 0.1f;
	public float staminaDecreasePerSecond = 2f;
	public float staminaPerPickup = 25f;
	[SerializeField]
	private float _staminaPerGame = 100f;

	public float staminaPerGame {
		get {
			return _staminaPerGame;
		}
		set {
			_staminaPerGame = value;
			if (StaminaPerGameChanged != null) {
				StaminaPerGameChanged(value);
			}
		}
	}

	/// <summary>
	/// The scene's settings object.
	/// </summary>
	public static GlobalSettings GetInstance() {
		if (_instance == null) {
			_instance = (GlobalSettings)FindObjectOfType(typeof(GlobalSettings));
		}
		return _instance;
	}

	void Awake() {
		if (_instance == null) {
			_instance = this;
		}
	}

	void OnDestroy() {
		if (_instance == this) {
			_instance = null;
		}
	}
}
