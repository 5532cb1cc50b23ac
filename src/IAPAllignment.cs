/*
 * Lays out the IAP buttons in a vertical column each time the IAP game state is entered or the IAP
 * view is added. Each button's position is worked out afresh from startPos, so repeated calls give
 * the same layout.
 */
using UnityEngine;

public class IAPAllignment : MonoBehaviour 
{
	public Transform[] iapButtons;
	public Vector3 startPos = new Vector3(0, 101, 0);
	public Vector3 offsetPos = new Vector3(0, 101, 0);
	
	void Awake() {
		AddListener();
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	void OnDestroy() {	
		RemoveListener();
	}
	
	void AddListener() 
	{
		GameController.OnGameStateChanged += OnGameStateChanged;
		MenuController.OnViewAdded += OnViewAdded;
	}
	void RemoveListener()
	{
		GameController.OnGameStateChanged -= OnGameStateChanged;
		MenuController.OnViewAdded -= OnViewAdded;
	}
	
	void OnGameStateChanged(GameController.gameState lastgameState, GameController.gameState gameState) {
		if(gameState == GameController.gameState.IAP)
		{
			this.UpdateIAPButton();
		}	
	}
	
	void OnViewAdded(UIViewType viewType)
	{
		if(viewType == UIViewType.IAP)
		{
			this.UpdateIAPButton();
		}
	}
	
	/// <summary>
	/// Example with the defaults: with no offers or free-coin video, buttons sit at y 101, 0,
	/// -101…; with either one, the first slot is left empty and they start at 0.
	/// </summary>
	void UpdateIAPButton()
	{
		Vector3 targetPos = startPos;
		if(MunerisController.GetInstance().HasOffers() || MunerisController.GetInstance().HasFreeCoinVideo())
		{
			targetPos -= offsetPos;
		}
		for(int i = 0; i < iapButtons.Length; i++)
		{
			iapButtons[i].transform.localPosition = targetPos;
			targetPos -= offsetPos;
		}
	}
}
