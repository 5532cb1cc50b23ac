/*
 * Tracks road tutorial segments as a single high-water mark. A segment fires only if its index is
 * greater than LatestTutorialTriggered, which starts from saved progress and is written back only
 * by SaveTutorialsDone.
 */
using UnityEngine;
using System.Collections;
using System;

public class RoadTutorialController {

	public static int LatestTutorialTriggered;
	public static int LastTutorialIndex = 3;
	public static event Action<int, RoadCell.cellDirection> OnRoadTutorialTriggered;
	
	static Action ds;

	static RoadTutorialController()
	{
		LatestTutorialTriggered = PlayerData.currentRoadTutorialProgress;
		
		// Runs at each game init; when stamina checking is on, LastTutorialIndex becomes 4.
		GameController.OnGameInit +=delegate {
			if (GameController.GetInstance().checkStamina)
				LastTutorialIndex = 4;

		};
	}

	/// <summary>
	/// Example: with the mark at 2, index 3 fires and moves the mark to 3, and a later call with 2
	/// or 3 returns false. The mark advances even when nothing is subscribed.
	/// </summary>
	public static bool TriggerTutorialIfNotShownYet(int tutorialIndex, RoadCell.cellDirection direction) {
		if (tutorialIndex > LatestTutorialTriggered) {
			FlurryController.LogEvent("Road Tutorial Segment Reached", "segment", tutorialIndex.ToString());
			LatestTutorialTriggered = tutorialIndex;
			if (OnRoadTutorialTriggered != null) {
				OnRoadTutorialTriggered(tutorialIndex, direction);
				Debug.Log ("TriggerTutorialIfNotShownYet: " + tutorialIndex);
			}
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// The check runs after the delay, so a segment triggered in the meantime is not repeated.
	/// </summary>
	public static IEnumerator TriggerTutorialIfNotShownYetDelayed(int tutorialIndex, RoadCell.cellDirection direction, float delay) {
		yield return new WaitForSeconds(delay);
		if (tutorialIndex > LatestTutorialTriggered) {
			FlurryController.LogEvent("Road Tutorial Segment Reached", "segment", tutorialIndex.ToString());
			LatestTutorialTriggered = tutorialIndex;
			if (OnRoadTutorialTriggered != null) {
				OnRoadTutorialTriggered(tutorialIndex, direction);
				Debug.Log ("TriggerTutorialIfNotShownYet: " + tutorialIndex);
			}
		}
		
	}

	public static void SaveTutorialsDone()
	{
		PlayerData.currentRoadTutorialProgress = LatestTutorialTriggered;
	}
}
