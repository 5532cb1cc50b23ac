/*
 * Turns arrow keys, screen swipes and on-screen buttons into four inputAction values sent through
 * the static InputEvent. The scene's control type picks the source: Button mode skips keys and
 * touches in Update and shows the gamepad, and TouchSwipe mode ignores pressedBtn. init runs on
 * OnPrepareRun; it reads sensitivity and computes dpc and the excluded rect used by Update. Update
 * follows one finger from its Began position and can fire at most one swipe for that touch.
 */
using UnityEngine;

public class InputController : MonoBehaviour {
	public delegate void InputEventHandler(inputAction action);
	/// <summary>
	/// Static and shared by all instances; raiseEvent checks for subscribers before calling it.
	/// </summary>
	public static InputEventHandler InputEvent;

	public enum inputAction {
		swipeUp,
		swipeDown,
		swipeLeft,
		swipeRight
	}
	
	public float yInputBias = 1.2f;
	public float swipeTolerance = 0.004f;
	
	/// <summary>
	/// Base swipe distance, scaled by dpc and sensitivity into R in Update.
	/// </summary>
	public float moveCmToActive = .3f;
	
	public bool initialized = false;
	
	private static InputController _instance;
	private float _sensitivity;
	private bool _startTouchCount;
	private Vector3 _v_startPosition;
	
	private float dpc;
	private Vector3 _lastTouchPosition;
	
	private bool _isEnabledForNewInput = true;
	/// <summary>
	/// -1 means no finger is tracked; otherwise this is the fingerId whose start is
	/// _v_startPosition.
	/// </summary>
	private int _currentFingerId = -1;
	private Touch t = new Touch();

	public bool checkInvalidBounds;
	public Transform TLInvalid;
	public Transform BRInvalid;
	private Rect _invalidRect;

	public GameObject go_gamePad;

	/// <summary>
	/// Before Awake this logs an error and still returns null.
	/// </summary>
	public static InputController GetInstance() {
		if(_instance == null) {
			Debug.LogError("InputController uninitialized");
		}
		
		return _instance;
	}
	
	public void init() {
		_sensitivity = PlayerData.settingsSensitivity;
		
		Debug.Log("Screen heigth: " + Screen.height + "        " + Screen.dpi);	
		// Example: an unreported dpi of 0 on a 1080-wide screen gives 54; a dpi of 440 gives 200.
		if(Screen.dpi == 0) {
			dpc = Screen.width/20f;
		} else {
			dpc = Screen.dpi/2.2f;
		}
		swipeTolerance = 0.007f;
		Debug.Log("DPI: " + dpc + "          SwipeTolerance: " + swipeTolerance);
		
		if(checkInvalidBounds) {
			Vector3 refPoint = Camera.main.WorldToScreenPoint(TLInvalid.position);
			Vector3 bottomRight = Camera.main.WorldToScreenPoint(BRInvalid.position);

			// Screen y grows upward, so the bottom-right y is the lower edge and the top-left x is
			// the left edge; width and height are absolute differences.
			_invalidRect = new Rect(refPoint.x, bottomRight.y, Mathf.Abs(refPoint.x - bottomRight.x), Mathf.Abs(refPoint.y - bottomRight.y));

			Debug.Log ("invlaid rect: " + _invalidRect);
		}
		
		_isEnabledForNewInput = true;
		_startTouchCount = false;
	}

	void addListeners() {
		GameController.OnGameStateChanged += onGameStateChanged;
		GameController.OnPrepareRun += onPrepareRun;
	}
	void removeListeners() {
		GameController.OnGameStateChanged -= onGameStateChanged;
		GameController.OnPrepareRun -= onPrepareRun;
	}
	
	void Awake() {
		_instance = this;
		addListeners();
	}

	void OnDestroy()
	{
		removeListeners();
	}

	void Update () {
		if(!initialized) {
			initialized = true;
		}

		if(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().gameControlType == GameControlType.Button) {
			return;
		}

		if(Input.GetKeyDown(KeyCode.LeftArrow)) {
			raiseEvent(inputAction.swipeLeft);
		}
		if(Input.GetKeyDown(KeyCode.RightArrow)) {
			raiseEvent(inputAction.swipeRight);
		}
		if(Input.GetKeyDown(KeyCode.UpArrow)) {
			raiseEvent(inputAction.swipeUp);
		}
		if(Input.GetKeyDown(KeyCode.DownArrow)) {
			raiseEvent(inputAction.swipeDown);
		}
		
		// Only touches[0] is examined, because the loop breaks after its first pass; it is tracked
		// only in Began phase and outside the excluded rect.
		if(_currentFingerId == -1) {
			for(int i = 0; i < Input.touchCount; i++) {
				t = Input.touches[i];
				
				if(t.phase == TouchPhase.Began) {
					if(checkInvalidBounds) {
						if(_invalidRect.Contains(new Vector2(t.position.x, t.position.y))) {
							break;
						}
					}
					_currentFingerId = t.fingerId;
					_v_startPosition = t.position;
					_lastTouchPosition = _v_startPosition;
				}
				break;
			}
		}
		
		if(_currentFingerId != -1) {
			if(Input.touchCount > 0 ) {
				bool detectFingerId = false;
				
				// If the tracked finger is missing while other touches remain, nothing fires and
				// tracking continues.
				for(int i = 0; i < Input.touchCount; i++) {
					if(Input.touches[i].fingerId == _currentFingerId) {
						detectFingerId = true;
						t = Input.touches[i];
						break;
					}
				}
				
				if(detectFingerId) {
					Vector3 v3_currentTouchPosition = t.position;
					
					// Start minus current: positive deltaX means the finger moved left, positive
					// deltaY means it moved down.
					float deltaX = _v_startPosition.x - v3_currentTouchPosition.x;
					float deltaY = _v_startPosition.y - v3_currentTouchPosition.y;
					
					// Example: dpc 200, moveCmToActive 0.3 and sensitivity 0.5 give R =
					// 200·0.3·1.5 = 90 px; a horizontal swipe then needs 112.5 px.
					float R = dpc * moveCmToActive * (1f + (1f - _sensitivity));
					// Within 30° of horizontal (ratio under about 0.577) counts as horizontal;
					// when deltaX is 0 the ratio is infinite or NaN, so the vertical branch runs.
					if(Mathf.Abs(deltaY)/Mathf.Abs(deltaX) < Mathf.Tan(30 * Mathf.PI/180)) {
						if(deltaX > R * 1.25f) {
							raiseEvent(inputAction.swipeLeft);
							// Tracking ends, and a new track needs a Began phase, so the same
							// touch cannot fire again.
							_currentFingerId = -1;
						}
						
						if(deltaX < -R * 1.25f) {
							raiseEvent(inputAction.swipeRight);
							_currentFingerId = -1;
						}
					} else {
						if(deltaY > R) {
							raiseEvent(inputAction.swipeDown);
							_currentFingerId = -1;
						}
						 
						if(deltaY < -R) {
							raiseEvent(inputAction.swipeUp);
							_currentFingerId = -1;
						}
					}
					
					_lastTouchPosition = v3_currentTouchPosition;
				}
			} else {
				// All fingers are lifted: the last seen position is tested with a threshold one
				// fifth as large (90 becomes 18 px), so a short flick at release still counts.
				Vector3 v3_currentTouchPosition = _lastTouchPosition;
					
					float deltaX = _v_startPosition.x - v3_currentTouchPosition.x;
					float deltaY = _v_startPosition.y - v3_currentTouchPosition.y;
					
					float R = dpc * moveCmToActive * (1f + (1f - _sensitivity)) * 0.2f;
					if(Mathf.Abs(deltaY)/Mathf.Abs(deltaX) < Mathf.Tan(30 * Mathf.PI/180)) {
						if(deltaX > R * 1.25f) {
							raiseEvent(inputAction.swipeLeft);
							_currentFingerId = -1;
						}
						
						if(deltaX < -R * 1.25f) {
							raiseEvent(inputAction.swipeRight);
							_currentFingerId = -1;
						}
					} else {
						if(deltaY > R) {
							raiseEvent(inputAction.swipeDown);
							_currentFingerId = -1;
						}
						
						if(deltaY < -R) {
							raiseEvent(inputAction.swipeUp);
							_currentFingerId = -1;
						}
					}
				// Tracking ends on release whether or not a swipe fired.
				_currentFingerId = -1;
			}
		}
	}
	
	private void onGameStateChanged(GameController.gameState arg1, GameController.gameState arg2) {
		activeInputControlRelated();
	}
	
	private void onPrepareRun() {
		init();
	}

	private void raiseEvent(inputAction action) {
		if(InputEvent != null) {
			InputEvent(action);
		}
	}

	/// <summary>
	/// Buttons act in every control type except TouchSwipe.
	/// </summary>
	public void pressedBtn(InputBtnType ibt) {
		if(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().gameControlType == GameControlType.TouchSwipe) {
			return;
		}

		switch(ibt) {
		case InputBtnType.Up:
			raiseEvent(inputAction.swipeUp);
			break;
		case InputBtnType.Down:
			raiseEvent(inputAction.swipeDown);
			break;
		case InputBtnType.Right:
			raiseEvent(inputAction.swipeRight);
			break;
		case InputBtnType.Left:
			raiseEvent(inputAction.swipeLeft);
			break;
		}
	}

	void activeInputControlRelated() {
		if(go_gamePad == null) {
			return;
		}
		// Shows the gamepad and its children only in Button mode; this runs on every game state
		// change.
		go_gamePad.SetActiveRecursively(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().gameControlType == GameControlType.Button);
	}
}
