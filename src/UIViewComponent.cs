using UnityEngine;
using System;

/// <summary>
/// One per view: its GameObject is shown while viewType is MenuController's current view or an
/// added view, and hidden otherwise. It listens through static events, so it keeps working while
/// its object is inactive (as UIEnable does).
/// </summary>
public class UIViewComponent : MonoBehaviour {
	public static Action<UIViewType> OnTransitionFinished_on;

	public UIViewType viewType;

	// Optional scene hooks, sent like a tween's callWhenFinished once the view is shown or hidden.
	public GameObject eventReceiver;
	public string callWhenShown;
	public string callWhenHidden;

	bool shown;

	void Awake(){
		MenuController.OnViewChanged += onViewChanged;
		MenuController.OnViewAdded += onViewListChanged;
		MenuController.OnViewRemoved += onViewListChanged;
	}

	void Start(){
		shown = gameObject.activeSelf;
		refresh();
	}

	void OnDestroy(){
		MenuController.OnViewChanged -= onViewChanged;
		MenuController.OnViewAdded -= onViewListChanged;
		MenuController.OnViewRemoved -= onViewListChanged;
	}

	void onViewChanged(UIViewType oldView, UIViewType newView){
		refresh();
	}

	void onViewListChanged(UIViewType type){
		refresh();
	}

	void refresh(){
		MenuController mc = MenuController.GetInstance();
		if (mc == null) return;
		bool b = mc.currentView == viewType || mc.ContainsView(viewType);
		if (b == shown) return;
		shown = b;
		// Shown: activate first, then notify. Hidden: notify while still active, then deactivate.
		if (b) gameObject.SetActive(true);
		string call = b ? callWhenShown : callWhenHidden;
		if (eventReceiver != null && !string.IsNullOrEmpty(call)){
			eventReceiver.SendMessage(call);
		}
		if (!b) gameObject.SetActive(false);
		if (MenuController.OnViewTweeningFinish != null){
			MenuController.OnViewTweeningFinish(viewType, b);
		}
		if (b && OnTransitionFinished_on != null){
			OnTransitionFinished_on(viewType);
		}
	}
}
