using UnityEngine;

/// <summary>
/// UI button that forwards its event to GameController.guiEvent when clicked.
/// </summary>
public class GuiEvents : MonoBehaviour {

	public enum GuiEventType {
		Play,
		Pause,
		Unpause,
		Home,
		Store,
		CharacterStore,
		IAP,
		Back,
		Continue,
		ContinueVideo,
		GameOver,
		UseAhead1000,
		UseAhead2500,
		UseResurrect
	}

	public GuiEventType guiEventType;

	void OnClick() {
		GameController.GetInstance().guiEvent(guiEventType);
	}

	/// <summary>
	/// While a utility button is held, swipes are not taken as runner input.
	/// </summary>
	void OnPress(bool b) {
		if (guiEventType >= GuiEventType.UseAhead1000) {
			GameController.GetInstance().isUtilButtonPressed = b;
		}
	}
}
