/*
 * Posts the player's high score to Facebook and fetches the app's score list with friends'
 * avatars, using Muneris Facebook calls that answer through callbacks. _pendingApi tracks one
 * Graph call at a time. postScore refuses while a call is pending, and getScores waits behind a
 * pending post by way of _afterTokenFetchAction. When the player is logged out, init starts a
 * publish login and OnFacebookLogin later resumes the queued action, posting any score held in
 * PlayerData.pendToPostHighestScore first. onGetScoresCompleted filters and sorts the entries,
 * publishes them through OnScoresGet and requests avatars, which startGetThumbnail reports through
 * OnThumbnailGet.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using Muneris;
using Muneris.Facebook;

public class FBLeaderboardController : MonoBehaviour, IMunerisCallback, IFacebookApiCallback, IFacebookSessionCallback
{
    /// <summary>
    /// One entry of the scores list; the score stays text and is parsed only when sorting.
    /// </summary>
    public class ScoreInfo : IComparable<ScoreInfo>
    {
        public string fbID;
        public string name;
        public string score;
        public Texture thumbnail;

        public int CompareTo(ScoreInfo scoreInfo)
        {
            // The negation sorts in descending order, so scores 10 and 30 come out as 30, 10.
            // int.Parse needs both scores to be integer text.
            return -int.Parse(score).CompareTo(int.Parse(scoreInfo.score));
        }
    }

    /// <summary>
    /// isCurrentPlayer compares an entry's Facebook id against this value.
    /// </summary>
    public static string CurrentPlayerID;

    private static FBLeaderboardController _Instance;
    public static event Action<string, Texture> OnThumbnailGet;
    public static event Action<List<ScoreInfo>> OnScoresGet;

    /// <summary>
    /// What to do once login, or a post already under way, completes; NULL means nothing is queued.
    /// </summary>
    public enum AfterTokenFetchAction
    {
        NULL,
        GetScore,
        PostScore
    }

    private AfterTokenFetchAction _afterTokenFetchAction;
    private List<ScoreInfo> _scoreInfos = new List<ScoreInfo>();
    private int _pendingToPostScore;
    private bool _isReauthorizing;
    /// <summary>
    /// Names the Graph call awaiting an answer: "getScore", "postScore" or empty.
    /// OnFacebookApiResponse routes answers by this value alone.
    /// </summary>
    private string _pendingApi = String.Empty;

    void Awake()
    {
        // A later duplicate returns here: it does not become the instance and does not subscribe
        // to any callback.
        if (FindObjectsOfType(typeof(FBLeaderboardController)).Length > 1)
        {
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        _Instance = this;

        addGameListeners();
        Muneris.Muneris.AddCallback(this);
    }

    public static FBLeaderboardController GetInstance()
    {
        return _Instance;
    }

    private void addGameListeners()
    {
        GameController.OnNewHighscore += onNewHighscore;
    }

    private void onNewHighscore(int score)
    {
        // When no post can start (a call is pending or the player is logged out), the score is
        // kept in PlayerData for the next login.
        if(!postScore(score))
        {
            PlayerData.pendToPostHighestScore = score;
        }
    }

    /// <summary>
    /// Resumes the work queued before login. With GetScore queued and a score pending, it posts
    /// first and leaves GetScore set, so the post's answer triggers the fetch.
    /// </summary>
    public void OnFacebookLogin(FacebookSessionException exception)
    {
        if(exception != null) return;

        LogController.Log("fb logged in");
        if(_afterTokenFetchAction == AfterTokenFetchAction.NULL)
        {
            if(PlayerData.pendToPostHighestScore!=0)
            {
                GetInstance().postScore(PlayerData.pendToPostHighestScore);
            }
        }
        else if(_afterTokenFetchAction == AfterTokenFetchAction.GetScore)
        {
            if(PlayerData.pendToPostHighestScore!=0)
            {
                postScore(PlayerData.pendToPostHighestScore);
            }
            else
            {
                getScores();
                _afterTokenFetchAction = AfterTokenFetchAction.NULL;
            }
        }
        else if(_afterTokenFetchAction == AfterTokenFetchAction.PostScore)
        {
            postScore(PlayerData.pendToPostHighestScore);
            _afterTokenFetchAction = AfterTokenFetchAction.NULL;
        }
        
    }

    public void OnFacebookLogout(FacebookSessionException exception)
    {

    }

    public void OnFacebookCancelLogin()
    {
    }

    public void OnFacebookSessionFail(Exception e)
    {
    }

    /// <summary>
    /// Records the action to resume after login and, when logged out, starts a login that asks for
    /// publish permission; when already logged in, nothing runs here.
    /// </summary>
    public void init(AfterTokenFetchAction action)
    {
        _afterTokenFetchAction = action;
        Debug.Log("FB Leaderboard: init");

        // facebook logged in
        if (!MunerisController.GetInstance().IsFacebookLoggedIn())
        {
            Debug.Log("FB Leaderboard: init rountine 1");

            List<string> list = new List<string>();
            list.Add("publish_actions");

            if(MunerisController.GetInstance().enabled) Facebook.LoginForPublish(list);
        }
        else
        {
            Debug.Log("FB Leaderboard: init rountine 2");
        }
    }

    private void getAccessToken()
    {
        Debug.Log("FB Leaderboard: getAccessToken");
    }

    private void onAppAccessTokenFetched(string token)
    {
        Debug.Log("FB Leaderboard: onAppAccessTokenFetched");
    }

    private void onAppAccessTokenExtended(DateTime? newDate)
    {
        Debug.Log("FB Leaderboard: onAppAccessTokenExtended");
        getAccessToken();
    }

    public void OnFacebookApiResponse(Hashtable response, Hashtable cargo)
    {
        if(_pendingApi == "getScore")
        {
            onGetScoresCompleted(String.Empty, response);
            _pendingApi = String.Empty;
        }
        else if(_pendingApi == "postScore")
        {
            _pendingApi = String.Empty;
            // The post has been answered, so the stored pending score is cleared.
            PlayerData.pendToPostHighestScore = 0;

            if(_afterTokenFetchAction == AfterTokenFetchAction.GetScore)
            {
                getScores();
                _afterTokenFetchAction = AfterTokenFetchAction.NULL;
            }
        }
    }

    public void OnFacebookApiFail(FacebookApiException e, Hashtable cargo)
    {
        // A failure only frees the slot; any pending score stays in PlayerData.
        _pendingApi = String.Empty;
    }

    public bool postScore(int score)
    {
        // A false result tells onNewHighscore to keep the score pending.
        if(_pendingApi != String.Empty) return false;

        Debug.Log("FB Leaderboard: attempt PostScore: " + score);
        if(MunerisController.GetInstance().IsFacebookLoggedIn())
        {
            LogController.Log("post score: " + score);
            Hashtable table = new Hashtable();
            table.Add("score", score.ToString());
            List<string> permissions = new List<string>();
            permissions.Add("publish_actions");

            if(MunerisController.GetInstance().enabled)
            {
                Facebook.ExecuteApi("me/scores", table, permissions, HttpMethod.POST);
                _pendingApi = "postScore";
            }

            // Returns true whenever the player is logged in, even if the Muneris controller is
            // disabled and no call is made.
            return true;
        }
        else
        {
            LogController.Log("pending post score: " + score);

            return false;
        }
    }

    private void onPostScoreCompleted(bool result)
    {
        Debug.Log("FB Leaderboard: onPostScoreCompleted: " + result);
    }

    public void getScores()
    {
        // a post under way answers first: the scores are asked for once it is done
        if(_pendingApi == "postScore")
        {
            _afterTokenFetchAction = AfterTokenFetchAction.GetScore;
        }
        else if(Facebook.IsLoggedIn())
        {
            _pendingApi = "getScore";
            LogController.Log("get scores");

            List<string> list = new List<string>();
            list.Add("user_games_activity");
            list.Add("user_friends");

            // Reads the scores stored under the app's Facebook id, asking for permission to read
            // friends and game activity.
            if(MunerisController.GetInstance().enabled) Facebook.ExecuteApi(AppConfigController.GetCurrentAppConfig().facebookID + "/scores", new Hashtable(), list, HttpMethod.GET);
            if(MunerisController.GetInstance().enabled) Muneris.AppEvent.AppEvents.Report("getScores");
        }
        else
        {
            LogController.Log("pending get score");
            init(AfterTokenFetchAction.GetScore);
        }
    }

    /// <summary>
    /// Rebuilds _scoreInfos from response["data"]. An entry is dropped when one of its nested
    /// tables carries a namespace different from the app's.
    /// </summary>
    private void onGetScoresCompleted(string key, object values)
    {
        Debug.Log("FB Leaderboard: onGetScoresCompleted: " + key);
        _scoreInfos = new List<ScoreInfo>();
        ArrayList list = (values as Hashtable)["data"] as ArrayList;
        bool isValid = false;
        if(list==null)
        {
            Debug.Log("FB Leaderboard: onGetScoresCompleted invalid result");
            LogController.Log("FB Leaderboard: onGetScoresCompleted invalid result");
            string r = string.Empty;

            // When data is missing, the whole response is written to the log as key/value lines.
            foreach(DictionaryEntry entry in values as Hashtable)
            {
                r+=entry.Key+" "+entry.Value+"\n";
            }

            LogController.Log(r);
            return;
        }
        foreach (var listValue in list)
        {
            ScoreInfo scoreInfo = new ScoreInfo();
            bool accept = true;
            if (listValue is Hashtable)
            {
                foreach (DictionaryEntry entry in listValue as Hashtable)
                {
                    if (entry.Key.ToString() == "score")
                    {
                        scoreInfo.score = entry.Value.ToString();
                        // OnScoresGet fires only if at least one entry had a score key.
                        isValid = true;
                    }
                    // Every nested table is scanned, so an id or name key in a later table
                    // overwrites one from an earlier table.
                    if (entry.Value is Hashtable)
                    {
                        foreach (DictionaryEntry userEntry in entry.Value as Hashtable)
                        {
                            if (userEntry.Key.ToString() == "namespace")
                            {
                                if (userEntry.Value.ToString() != AppConfigController.GetCurrentAppConfig().facebookNamespace)
                                {
                                    accept = false;

                                    break;
                                }
                            }
                            else if (userEntry.Key.ToString() == "id")
                            {
                                scoreInfo.fbID = userEntry.Value.ToString();
                            }
                            else if (userEntry.Key.ToString() == "name")
                            {
                                scoreInfo.name = userEntry.Value.ToString();
                            }
                        }
                    }
                    if(!accept) break;
                }
            }

            if(accept)
            {
                _scoreInfos.Add(scoreInfo);
            }
        }

        _scoreInfos.Sort();

        foreach (ScoreInfo scoreInfo in _scoreInfos)
        {
            // Starts one avatar request per entry; results arrive later, keyed by fbID.
            getThumbnail(scoreInfo.fbID);
        }

        if(isValid && OnScoresGet != null)
        {
            foreach (ScoreInfo scoreInfo in _scoreInfos)
            {
                LogController.Log(scoreInfo.fbID + " " + scoreInfo.name + " " + scoreInfo.score + " " + scoreInfo.thumbnail);
            }
            LogController.Log("score get: ");

            OnScoresGet(_scoreInfos);
        }
    }

    public bool isCurrentPlayer(string fbID)
    {
        return CurrentPlayerID == fbID;
    }

    public void getThumbnail(string fbID)
    {
        StartCoroutine(startGetThumbnail(fbID));
    }

    /// <summary>
    /// The first request's JSON is read for data.is_silhouette and data.url. The url is downloaded
    /// only when the picture is not a silhouette.
    /// </summary>
    private IEnumerator startGetThumbnail(string fbID)
    {
        WWW www = new WWW("http://graph.facebook.com/" + fbID + "/picture?redirect=false");

        yield return www;

        if (www.error == null)
        {
            Hashtable table = MiniJSON.jsonDecode(www.text) as Hashtable;

            if (table.Contains("data"))
            {
                Hashtable data = table["data"] as Hashtable;

                if (data.Contains("is_silhouette"))
                {
                    bool isSil = (bool)data["is_silhouette"];

                    if (!isSil)
                    {
                        if (data.Contains("url"))
                        {
                            String url = data["url"] as String;

                            WWW www_img = new WWW(url);

                            yield return www_img;

                            if (www_img.error == null)
                            {
                                if(OnThumbnailGet!=null)OnThumbnailGet(fbID, www_img.texture);
                            }
                        }
                    }
                    else
                    {
                        LogController.Log("try parse error: " + www.text);
                    }
                }
            }
            else
            {
                LogController.Log("table not contain error: " + www.text);
            }
        }
        else
        {
            Debug.Log(www.error);
            LogController.Log("www error: " + www.error);
        }
    }
    
    /// <summary>
    /// Sends failures to OnFacebookApiFail and successes to OnFacebookApiResponse.
    /// </summary>
    public void OnFacebookApiRespond(Hashtable graphObject, Hashtable cargo, FacebookApiException exception)
    {
        if(exception != null) OnFacebookApiFail(exception, cargo);
        else OnFacebookApiResponse(graphObject, cargo);
    }

}
