/*
 * On Android and Amazon store builds, keeps one persistent instance that connects Google Play
 * Games sign-in to game events; on other platforms it destroys itself. Button clicks arrive
 * through clickedBtn, which opens leaderboards or achievements, or starts authentication. A
 * leaderboard request made while signed out is kept in _pendingLeaderBoard and is shown when
 * authenticationSucceeded fires. GameController score events submit stored scores only while
 * signed in. _isLoggingIn blocks repeated login clicks until an authentication callback arrives or
 * the five-second countdown in Update clears it.
 */
using UnityEngine;

public class GoogleGameController : MonoBehaviour {
	/// <summary>
	/// Assigned only on supported platforms, so GetInstance returns null elsewhere.
	/// </summary>
	private static GoogleGameController _Instance;
	private bool _isAuthenticated;
	private bool _pendingLeaderBoard;

	private bool _isLoggingIn;
	/// <summary>
	/// Seconds left before a login attempt stops blocking new ones; refilled to 5 every frame while
	/// no login is running.
	/// </summary>
	private float logInTimeOut = 5f;

	// Use this for initialization
	void Awake () {
		if(AppConfigController.GetCurrentAppConfig().platform != Platform.Android
			&& AppConfigController.GetCurrentAppConfig().platform != Platform.AmazonStore) {
			Destroy(this.gameObject);
		} else {
			// Survives scene loads, so the static event subscriptions added next stay attached to
			// a live object.
			DontDestroyOnLoad(this.gameObject);
			_Instance = this;
			addListener();
		}
	}

	public static GoogleGameController GetInstance() {
		return _Instance;
	}

	// Update is called once per frame
	void Update () {
		if(_isLoggingIn) {
			logInTimeOut -= Time.deltaTime;
			
			// Example: at 60 fps each frame removes about 0.0167, so after about 300 frames the
			// flag clears even if no callback has come.
			if(logInTimeOut < 0) {
				_isLoggingIn = false;
			}
		} else {
			logInTimeOut = 5f;
		}
	}

	static string d_msg = string.Empty;

	private void addListener() {
		GPGManager.authenticationSucceededEvent += authenticationSucceeded;
		GPGManager.authenticationFailedEvent += authenticationFailed;

		GameController.OnNewHighscore += onNewHighestScore;
		GameController.OnGameFinishedDistance += onGameFinishedDistance;
	}

	private void removeListener() {
		GPGManager.authenticationSucceededEvent -= authenticationSucceeded;
		GPGManager.authenticationFailedEvent -= authenticationFailed;
		
		GameController.OnNewHighscore -= onNewHighestScore;
		GameController.OnGameFinishedDistance -= onGameFinishedDistance;
	}

	/// <summary>
	/// Static events would otherwise keep references to this destroyed component and call into it.
	/// </summary>
	void OnDestroy(){
		removeListener();
	}

	private void authenticationSucceeded( string s ) {
		_isLoggingIn = false;
		LogController.Log ("Authentication succeeded");
		
		_isAuthenticated = true;

		// Unless the flag is set, re-sends an unlock for every completed mission index from 0 to
		// 33, mapping each to its key through GameCharSceneSetting.
		if(!PlayerData.lastTimeHaveSentAchievement) {
			for(int i = 0; i < 34; i++) {
				if(PlayerData.getMission((MissionsController.MissionList)i)) {
					PlayGameServices.unlockAchievement(GameCharSceneSetting.GetGameCharSceneSetting().
					                                   getAchievementGoogleKey((MissionsController.MissionList)i), false);
				}
			}
		}
		
		// Finishes a leaderboard request that clickLeaderBoard deferred while signed out.
		if(_pendingLeaderBoard) {
			_pendingLeaderBoard = false;
			
			PlayGameServices.showLeaderboard(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID, GPGLeaderboardTimeScope.AllTime);
		}
	}
	
	private void authenticationFailed( string s ) {
		_isLoggingIn = false;
		LogController.Log ("Authentication fail :" + s);
		_isAuthenticated = false;
		
		// The deferred request is dropped on failure, so the user has to click again.
		if(_pendingLeaderBoard) {
			_pendingLeaderBoard = false;
		}
	}
	
	/// <summary>
	/// Submits PlayerData.highestScore, not the score argument; nothing is sent or queued when no
	/// leaderboard ID is configured or the player is signed out.
	/// </summary>
	private void onNewHighestScore(int score) {
				if(!string.IsNullOrEmpty(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID)) {
					LogController.Log("submit score: " + GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID + ", " + PlayerData.highestScore);
            		if(PlayGameServices.isSignedIn()) {
                		PlayGameServices.submitScore(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID, PlayerData.highestScore);
            		}
				}
	}
	
	/// <summary>
	/// Sends PlayerData.lastRun to the distance leaderboard under the same ID and sign-in checks.
	/// </summary>
	private void onGameFinishedDistance(int distance) {
				if(!string.IsNullOrEmpty(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().distanceLeaderboardID)) {
            		if(PlayGameServices.isSignedIn()) {
                		PlayGameServices.submitScore(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().distanceLeaderboardID, PlayerData.lastRun);
            		}
				}
	}

	/// <summary>
	/// Tracks only this class's own callbacks and logout, not a live query of PlayGameServices.
	/// </summary>
	public bool isAuthenticated() {
		return _isAuthenticated;
	}
	
	public void clickedBtn(GoogleGameBtnType ggbt) {
		switch(ggbt) {
		case GoogleGameBtnType.Login:
			loginGooglePlus();
			break;
			
		case GoogleGameBtnType.LeaderBoard:
			clickLeaderBoard();
			break;
			
		case GoogleGameBtnType.Achievement:
			
			clickAchievement();
			break;
		}
	}
	/// <summary>
	/// When signed out, marks the request pending and authenticates; authenticationSucceeded then
	/// opens the score leaderboard.
	/// </summary>
	private void clickLeaderBoard() {
		if(PlayGameServices.isSignedIn()) {
			FlurryController.LogEvent("@clicked Show LeaderBoard");
			LogController.Log("showLeaderboard: " + GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID);
			PlayGameServices.showLeaderboard(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().scoreLeaderboardID, GPGLeaderboardTimeScope.AllTime);
		} else {
			_pendingLeaderBoard = true;
			
			LogController.Log("init: " + AppConfigController.GetCurrentAppConfig().googleGameServicesID);
			LogController.Log("authenicate");
			PlayGameServices.authenticate();
			
			FlurryController.LogEvent("@clicked Login Google Game Services");
			Debug.Log("clicked rank but not authenticated");
		}
	}
	
	/// <summary>
	/// Does nothing while signed out; no login is started.
	/// </summary>
	private void clickAchievement() {
		
		if(PlayGameServices.isSignedIn()) {
			FlurryController.LogEvent("@clicked Show Google Achievement");
			LogController.Log("show achievements");
			PlayGameServices.showAchievements();
		}
	}
	
	/// <summary>
	/// The guard stops a second authenticate call while one is running; when already signed in, the
	/// login button opens all leaderboards instead.
	/// </summary>
	private void loginGooglePlus() {
		if(!PlayGameServices.isSignedIn()) {
			if(!_isLoggingIn) {
				_isLoggingIn = true;
				FlurryController.LogEvent("@clicked Login Google Game Services");
				PlayGameServices.authenticate();
			}
		} else  {
			PlayGameServices.showLeaderboards();
		}
	}
	
	/// <summary>
	/// Clears local flags after sign-out so isAuthenticated and the login guard match the new
	/// state.
	/// </summary>
	private void logoutGooglePlus() {
		if(PlayGameServices.isSignedIn()) {
			FlurryController.LogEvent("@clicked Logout Google Game Services");
			PlayGameServices.signOut();
			_isAuthenticated = false;
			_isLoggingIn = false;
		}
	}
}
