/// <summary>
/// Four directional input buttons: Up, Down, Left and Right, in that order.
/// </summary>
public enum InputBtnType {
	Up,
	Down,
	Left,
	Right
}
