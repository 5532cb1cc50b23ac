/*
 * Calls Init each time the game enters the IAP state, subscribing in Awake and unsubscribing in
 * OnDestroy.
 */
using UnityEngine;

public class IAPViewController : MonoBehaviour {
	public void Init() {
		initFreeBtn();
	}
	
	void initFreeBtn() {
	}
	
	void Awake() {
		addListeners();
	}
	
	void OnDestroy() {
		removeListeners();
	}
	
	void addListeners() {
		GameController.OnGameStateChanged += onGameStateChanged;
	}
	
	void removeListeners() {
		GameController.OnGameStateChanged -= onGameStateChanged;
	}
	
	void onGameStateChanged(GameController.gameState oldState, GameController.gameState newState) {
		if(newState == GameController.gameState.IAP) {
			Init();
		}
	}
}
