/// <summary>
/// The two control schemes: on-screen buttons or touch swipes.
/// </summary>
public enum GameControlType {
	Button,
	TouchSwipe
}
