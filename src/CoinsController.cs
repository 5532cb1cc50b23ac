using System;

/// <summary>
/// Tells every coin to go back to its spawn height, raised to flight height while a boost is on;
/// raised when a boost starts and when the magnet ends.
/// </summary>
public class CoinsController {

	public static Action CoinControllerEvent;

	static CoinsController() {
		PlayerController.OnBoostStarted += delegate {
			if (CoinControllerEvent != null) {
				CoinControllerEvent();
			}
		};
	}
}
