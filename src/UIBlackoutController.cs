/*
 * Opens the BlackOut view each time a game starts and closes it in onBlackOutFinished; the
 * subscription lives from Awake to OnDestroy.
 */
using UnityEngine;

public class UIBlackoutController : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		GameController.OnGameStarted += onGameStarted;
	}

	void OnDestroy () {
		GameController.OnGameStarted -= onGameStarted;
	}
	
	void onGameStarted(){
		MenuController.GetInstance().AddView(UIViewType.BlackOut);
	}
	
	void onBlackOutFinished(){
		MenuController.GetInstance().RemoveView(UIViewType.BlackOut);
	}
}
