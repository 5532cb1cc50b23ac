using UnityEngine;

/// <summary>
/// The yes/cancel dialog's parts, filled by MenuController.showYesCancelDialog.
/// </summary>
public class UIYesCancel : MonoBehaviour {
	public UILabel uiLabel_YesCancel_desc;
	public UILabel uiLabel_Yes;
	public UILabel uiLabel_No;
	public UIButtonTween yesButton;
	public UIButtonTween cancelButton;
}
