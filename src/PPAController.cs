using UnityEngine;
using System;

/// <summary>
/// Pay-per-action goals: when a game ends with the total games played at one of the goals, the
/// goal's number is reported through OnPPACompleted.
/// </summary>
public class PPAController : MonoBehaviour {
	public static Action<string> OnPPACompleted;

	public int[] gamesPlayedGoals = {1, 5, 10, 25};

	void Awake(){
		GameController.OnGameFinishedDistance += onGameFinished;
	}

	void OnDestroy(){
		GameController.OnGameFinishedDistance -= onGameFinished;
	}

	// raised once the finished game is counted
	void onGameFinished(int distance){
		foreach (int goal in gamesPlayedGoals){
			if (PlayerData.totalGames == goal && OnPPACompleted != null){
				OnPPACompleted(goal.ToString());
			}
		}
	}
}
