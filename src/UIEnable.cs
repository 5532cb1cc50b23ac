/*
 * Shows or hides its own GameObject from one bool property: Start reads the current value, then
 * OnPropertyChanged keeps it in step.
 */
using UnityEngine;

public class UIEnable : MonoBehaviour {
	public UIPropertyType property;
	public bool reverse;
	private bool active;
	
	// Use this for initialization
	void Start () {
		init();
		addListener();
	}
	
	void OnDestroy(){
		removeListener();
	}
	
	private void addListener(){
		MenuController.OnPropertyChanged += onPropertyChanged;
	}

	private void removeListener(){
		MenuController.OnPropertyChanged -= onPropertyChanged;
	}
	
	private void init(){
		object obj = MenuController.GetInstance().GetProperty(property);
		// reverse inverts the flag, so true hides the object; the property must already hold a
		// bool when Start runs.
		active = reverse ? !(bool)obj : (bool)obj;
		gameObject.SetActive(active);
	}
	
	private void onPropertyChanged(UIPropertyType type, object val){
		if (type != property){
			return;
		}
		if (!(val is bool)){
			Debug.LogError("value mismatch for type: " + type.ToString() + ", expecting bool");
			return;
		}
		active = reverse ? !(bool)val : (bool)val;
		gameObject.SetActive(active);
	}
	

}
