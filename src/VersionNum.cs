/*
 * On Awake, writes the app config version, prefixed "v", into the label.
 */
using UnityEngine;

public class VersionNum : MonoBehaviour {

    public UILabel uiLabel_VersionNum;

    private void Awake()
    {
        uiLabel_VersionNum.text = "v" + AppConfigController.GetCurrentAppConfig().version;
    }

}
