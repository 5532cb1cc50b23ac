/*
 * Sends button press-down only, not release, to InputController as this button's type.
 */
using UnityEngine;

public class InputBtn : MonoBehaviour {
	public InputController inputController;
	public InputBtnType inputBtnType;
	
	void OnPress(bool b) {
		pressed(b);
	}
	
	void pressed(bool b) {
		if(!b) {
			return;
		}
		
		inputController.pressedBtn(inputBtnType);
	}
}
