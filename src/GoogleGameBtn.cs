/*
 * Passes each click to the controller singleton, tagged with this button's type.
 */
using UnityEngine;

public class GoogleGameBtn : MonoBehaviour {
	public GoogleGameBtnType googleGameBtnType;

	void OnClick() {
		clicked();
	}

	void clicked() {
		GoogleGameController.GetInstance().clickedBtn(googleGameBtnType);
	}
}
