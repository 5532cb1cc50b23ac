using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows MenuController properties on this object's UILabel, joined by spaces, and follows their
/// changes.
/// </summary>
public class UIPropertyLabel : MonoBehaviour {
	public List<UIPropertyType> parameters = new List<UIPropertyType>();
	bool started;

	void Awake(){
		MenuController.OnPropertyChanged += onPropertyChanged;
	}

	void Start(){
		started = true;
		refresh();
	}

	void OnEnable(){
		if (started) refresh();
	}

	void OnDestroy(){
		MenuController.OnPropertyChanged -= onPropertyChanged;
	}

	void onPropertyChanged(UIPropertyType type, object val){
		if (parameters != null && parameters.Contains(type)){
			refresh();
		}
	}

	/// <summary>
	/// Waits until every parameter is seeded (MenuController lists each seeded property in its
	/// watch list), so a label started before MenuController.Start stays as it is until then.
	/// </summary>
	public void refresh(){
		MenuController mc = MenuController.GetInstance();
		UILabel label = GetComponent<UILabel>();
		if (mc == null || label == null || parameters == null || parameters.Count == 0) return;
		object[] values = new object[parameters.Count];
		for (int i = 0; i < parameters.Count; i++){
			string name = parameters[i].ToString();
			if (!mc.list_watch_properties.Exists(w => w.name == name)) return;
			values[i] = mc.GetProperty(parameters[i]);
		}
		label.text = string.Join(" ", values);
	}
}
