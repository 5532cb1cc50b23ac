using UnityEngine;
using Muneris.AppVersionCheck;

public class InitController : MonoBehaviour, IAppVersionCheckCallback {
	static InitController _instance;

	// Set when Muneris reports a new version; MenuController.Start shows the Update view for a
	// critical one.
	public NewAppVersion newAppVersion = null;

	public static InitController GetInstance(){
		return _instance;
	}

	void Awake(){
		_instance = this;
		Muneris.Muneris.AddCallback(new MunerisLogCallback());
		Muneris.Muneris.AddCallback(this);
	}

	public void OnNewVersionAvailable(NewAppVersion version){
		LogController.Log("New app version: " + version);
		newAppVersion = version;
	}
}
