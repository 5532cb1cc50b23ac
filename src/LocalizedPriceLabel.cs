/*
 * Shows one package's localized price on a label and refreshes it whenever the shared price table
 * announces an update.
 */
using UnityEngine;

public class LocalizedPriceLabel : MonoBehaviour {

	public string packageID;

	void Awake () {
		AddListener ();
	}

	void Start () {

	}
	
	void OnDestroy () {
		RemoveListener ();
	}

	private void AddListener () {
		MunerisCallback.onPriceUpdated += OnPriceUpdated;
	}

	private void RemoveListener () {
		MunerisCallback.onPriceUpdated -= OnPriceUpdated;
	}

	private void OnPriceUpdated () {

		// If the package has no price yet, the label keeps its current text.
		if (MunerisCallback.iapPackagePriceDict.ContainsKey(packageID)) {
			GetComponent<UILabel> ().text = MunerisCallback.iapPackagePriceDict [packageID];		
		}

	}
	
}
