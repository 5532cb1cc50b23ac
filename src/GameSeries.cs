/// <summary>
/// Lists the two game series, PRINCESS and GalroNia_Run, as enum values.
/// </summary>
public enum GameSeries {
	PRINCESS,
	GalroNia_Run
}
