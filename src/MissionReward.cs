/// <summary>
/// Mission reward kinds: None, or a multiplier, coins or gems.
/// </summary>
public enum MissionReward {
	None,
	Multiplier,
	Coins,
	Gems
}
