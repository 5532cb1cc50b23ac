/// <summary>
/// Three Google game button kinds: login, leaderboard and achievement, numbered from zero.
/// </summary>
public enum GoogleGameBtnType {
	Login,
	LeaderBoard,
	Achievement
}
