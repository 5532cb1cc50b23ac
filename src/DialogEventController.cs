using UnityEngine;
using System;

/// <summary>
/// Receives the dialog tweens' finish callbacks (callWhenFinished) and passes them on as events.
/// </summary>
public class DialogEventController : MonoBehaviour {
	public static Action OnMapTweeningFinish;

	public void mapTweeningFinish(){
		if (OnMapTweeningFinish != null){
			OnMapTweeningFinish();
		}
	}
}
