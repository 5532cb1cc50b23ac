/*
 * Signs the device into a remote event service, fetches the list of promotional events, and picks
 * one banner to download and announce. Start chains the coroutines in order. registerOrLogin logs
 * in with locally saved credentials, or registers and saves new ones. Only when that sets
 * isLoggedIn does Start load the per-event show counts, query the events and call loadEventBanner.
 * fetchEvents fills eventDatas and adds an EventSave for each event id it has not seen before;
 * loadEventBanner picks one event and loadTexture raises that event's shownCount. Results reach
 * other code through the static events, and the instance through GetInstance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventSystemController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake by the controller that keeps the singleton role; GetInstance returns null
    /// before that.
    /// </summary>
    private static EventSystemController _Instance;
    /// <summary>
    /// getURL builds every request address from this prefix, then "?", the method name and
    /// slash-separated parameters.
    /// </summary>
    public string apiURLPrefix = "https://api.example/dc/tycoon/api.php";

    //* Delegate
    public static event Action<Texture2D, string> OnEventBannerLoadCompleted;
    /// <summary>
    /// Raised through dispatchFailMsg when an event has a banner in neither the system language nor
    /// its default_lang, or when the image download fails.
    /// </summary>
    public static event Action<string> OnEventBannerLoadFailed;
    /// <summary>
    /// Raised after a login answer carries status 200 in its JSON body.
    /// </summary>
    public static event Action OnLoginCompleted;
    /// <summary>
    /// Raised after a registration answer carries status 201 and the new credentials are saved.
    /// </summary>
    public static event Action OnRegisterCompleted;
    /// <summary>
    /// Raised once, after every event in a successful query has been parsed.
    /// </summary>
    public static event Action OnQueryCompleted;

    //* Accessing
    public EventUserData eventUserData
    {
        get;
        set;
    }

    /// <summary>
    /// Holds one entry per event id ever received, with how many times its banner has been shown;
    /// persisted under the key EventSave.
    /// </summary>
    public List<EventSave> eventSaves
    {
        get;
        set;
    }

    /// <summary>
    /// Rebuilt by each query that returns a JSON list, and null until the first one does;
    /// loadEventBanner returns early while it is null.
    /// </summary>
    public List<EventData> eventDatas
    {
        get;
        set;
    }

    /// <summary>
    /// Reset at the start of registerOrLogin and set only on a successful login or registration; it
    /// gates the event query and the banner choice.
    /// </summary>
    public bool isLoggedIn
    {
        get;
        set;
    }

    /// <summary>
    /// Used as the HMAC-SHA1 key that signs the event query.
    /// </summary>
    public string auth_token
    {
        get;
        set;
    }

    /// <summary>
    /// Sent in the Authorization header next to the signature.
    /// </summary>
    public int access_id
    {
        get;
        set;
    }

    //* Monobehaviour
    void Awake()
    {
        //1. Singleton
        if( GameObject.FindObjectsOfType(typeof(EventSystemController)).Length > 1 )
        {
            Debug.LogWarning("! More than 1\tEventSystemController. Destroy and return.");
            // A second controller destroys its own GameObject before reaching the assignment
            // below, so the controller that woke first keeps the singleton role.
            DestroyImmediate(this.gameObject);
            return;
        }
        _Instance = this;
    }

    //* Function
    public static EventSystemController GetInstance()
    {
        return _Instance;
    }

    /// <summary>
    /// Each yield on StartCoroutine waits for that coroutine to finish, so the event query starts
    /// only after login has settled and the banner choice only after the query.
    /// </summary>
    IEnumerator Start()
    {
        yield return StartCoroutine(registerOrLogin());
        if( isLoggedIn )
        {
            // Has to run before fetchEvents, which walks eventSaves and appends to it.
            loadEventSaves();
            yield return StartCoroutine(fetchEvents());
            loadEventBanner();
        }
    }

    /// <summary>
    /// Logs in when a saved user exists and registers otherwise. Network, parse and status failures
    /// are only logged and leave isLoggedIn false.
    /// </summary>
    IEnumerator registerOrLogin()
    {
        isLoggedIn = false;

        //1. Check load from local or not
        if( loadUser() )
        {
            Debug.Log("- Trying to login event system");
            // The credentials go into the path: user name u1 and password p1 give
            // prefix?user/u1/p1.
            string url = getURL("user", eventUserData.user_name, eventUserData.user_passwd);

            //** Send the HTTP request
            HTTP.Request request = new HTTP.Request("GET", url);
            request.Send();

            //** Wait for the request
            while (!request.isDone) 
            {
                // Polls once per frame until the request completes, so the main thread is never
                // blocked.
                yield return new WaitForEndOfFrame();
            }

            if(request.exception != null)
            {
                Debug.LogWarning("! Cannot login user: " + request.exception);
            }
            else
            {
                HTTP.Response response = request.response;
                object jsonObject = MiniJSON.jsonDecode(response.Text);
                if(jsonObject != null)
                {
                    if(jsonObject is IDictionary)
                    {
                        IDictionary jsonO = (IDictionary)jsonObject;

                        // The status is read from the JSON body. It is unboxed as long before it
                        // is narrowed to int, so the decoder has to supply numbers as long.
                        if((int)(long)jsonO["http_status"] == 200)
                        {
                            isLoggedIn = true;
                            auth_token = (string)jsonO["auth_token"];
                            access_id = (int)(long)jsonO["access_id"];

                            Debug.Log("- Login completed");

                            if(OnLoginCompleted != null)
                            {
                                OnLoginCompleted();
                            }
                        }
                        else
                        {
                            Debug.LogWarning("! Login error: " + jsonO["http_status"]);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("! Login error: cannot intrepret response: " + response.Text);
                    }
                }
                else
                {
                    Debug.LogWarning("! Login error: cannot intrepret response: " + response.Text);
                }
            }
        }
        //2. Register
        else
        {
            Debug.Log("- Trying to register to event system");
            // Registration uses prefix?user with an empty form; the answer carries the new user
            // name and password.
            string url = getURL("user");
            WWWForm wwwForm = new WWWForm();

            //** Send the HTTP request
            HTTP.Request request = new HTTP.Request(url, wwwForm);
            request.Send();

            //** Wait for the request
            while (!request.isDone) 
            {
                yield return new WaitForEndOfFrame();
            }

            if(request.exception != null)
            {
                Debug.LogWarning("! Cannot register user: " + request.exception);
            }
            else
            {
                HTTP.Response response = request.response;
                object jsonObject = MiniJSON.jsonDecode(response.Text);
                if(jsonObject != null)
                {
                    if(jsonObject is IDictionary)
                    {
                        IDictionary jsonO = (IDictionary)jsonObject;

                        // Registration requires 201, while login requires 200.
                        if((int)(long)jsonO["http_status"] == 201)
                        {
                            isLoggedIn = true;
                            Debug.Log("- Registration completed");

                            eventUserData = new EventUserData
                            {
                                user_name = (string)jsonO["user_name"],
                                user_passwd = (string)jsonO["user_passwd"]
                            };
                            // With the credentials saved, loadUser finds the file on the next
                            // launch and the login branch runs.
                            saveUser();

                            auth_token = (string)jsonO["auth_token"];
                            access_id = (int)(long)jsonO["access_id"];

                            if(OnRegisterCompleted != null)
                            {
                                OnRegisterCompleted();
                            }
                        }
                        else
                        {
                            Debug.LogWarning("! Registration error: " + jsonO["http_status"]);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("! Registration error: cannot intrepret response: " + response.Text);
                    }
                }
                else
                {
                    Debug.LogWarning("! Registration error: cannot intrepret response: " + response.Text);
                }
            }
        }
    }

    /// <summary>
    /// Writes under the key EventUserData, the same key loadUser looks for.
    /// </summary>
    private void saveUser()
    {
        if(eventUserData == null)
        {
            Debug.LogWarning("! Event user is null, cannot save");
            return;
        }
        ESXMLSerializer.Serialize("EventUserData", eventUserData);
    }

    /// <summary>
    /// Returns true only when the save file exists, and that result chooses between login and
    /// registration.
    /// </summary>
    private bool loadUser()
    {
        //** Only load if savefile is existent
        string savePath = LocalSaveConfig.GetSavePath("EventUserData");
        if(ES2.Exists(savePath, LocalSaveConfig.ES2Config))
        {
            eventUserData = ESXMLSerializer.Deserialize<EventUserData>("EventUserData"); 
            return true;
        }
        return false;
    }

    private void saveEventSaves()
    {
        if(eventSaves == null)
        {
            Debug.LogWarning("! eventSaves is null, cannot save");
            return;
        }
        ESXMLSerializer.Serialize("EventSave", eventSaves);
    }

    /// <summary>
    /// With no file present, creates and writes an empty list, so eventSaves is not null after this
    /// call.
    /// </summary>
    private List<EventSave> loadEventSaves()
    {
        //** Only load if savefile is existent
        string savePath = LocalSaveConfig.GetSavePath("EventSave");
        if(ES2.Exists(savePath, LocalSaveConfig.ES2Config))
        {
            eventSaves = ESXMLSerializer.Deserialize<List<EventSave>>("EventSave"); 
        }
        else
        {
            eventSaves = new List<EventSave>();
            ESXMLSerializer.Serialize("EventSave", eventSaves);
        }

        return eventSaves;
    }

    /// <summary>
    /// Queries the events for this app's bundle id and version with a signed GET, then rebuilds
    /// eventDatas from the returned JSON array.
    /// </summary>
    IEnumerator fetchEvents()
    {
        if(!isLoggedIn) yield return null;

        Debug.Log("- Trying to query events");
        // The address becomes prefix?events/bundleID/version.
        string url = getURL("events", AppConfigController.GetCurrentAppConfig().bundleID, AppConfigController.GetCurrentAppConfig().version);

        var hmacsha1 = new System.Security.Cryptography.HMACSHA1();
        // The signed message is "GETevents" followed by the bundle id and version, the same values
        // that appear in the URL path.
        hmacsha1.Key = System.Text.Encoding.ASCII.GetBytes(auth_token);
        // BitConverter writes hex pairs such as 0A-1F; removing the dashes and lowering the case
        // gives 0a1f.
        string signature = BitConverter.ToString(hmacsha1.ComputeHash(System.Text.Encoding.ASCII.GetBytes("GETevents" + AppConfigController.GetCurrentAppConfig().bundleID + AppConfigController.GetCurrentAppConfig().version))).Replace("-", string.Empty).ToLower();

        HTTP.Request request = new HTTP.Request("GET", url);
        // The header value is the scheme word, a space, access_id, a colon and the hex signature;
        // for example, access_id 7 gives "DCCS 7:" followed by the hex.
        request.SetHeader("Authorization", "DCCS " + access_id + ":" + signature);
        request.Send();

        //** Wait for the request
        while (!request.isDone) 
        {
            yield return new WaitForEndOfFrame();
        }

        if(request.exception != null)
        {
            Debug.LogWarning("Event query failed: " + request.exception);

            yield return null;
        }
        else
        {
            Debug.Log("- Event query sent");

            HTTP.Response response = request.response;
            object jsonObject = MiniJSON.jsonDecode(response.Text);

            // A top-level dictionary is treated as an error object and a list as the events;
            // anything else is only logged.
            if(jsonObject is IDictionary)
            {
                //Error: {"error":"invalid authorization"}
                var error = (string)((IDictionary)jsonObject)["error"];
                Debug.LogWarning("! Eveny query failed: " + error);
            }
            else if(jsonObject is IList)
            {
                Debug.Log("- Event query completed");

                // Replaced on each successful query, so events the server no longer lists drop
                // out.
                eventDatas = new List<EventData>();
                IList jsonO = (IList)jsonObject;
                foreach(var msg in jsonO)
                {
                    IDictionary m = (IDictionary)msg;

                    EventData eventData = new EventData();
                    eventData.event_id = (int)(long)m["event_id"];
                    eventData.start_date = DateTime.Parse((string)m["start_date"]);
                    eventData.end_date = DateTime.Parse((string)m["end_date"]);
                    // now comes from the server, so the date-window check in loadEventBanner uses
                    // server time rather than the device clock.
                    eventData.now = DateTime.Parse((string)m["now"]);
                    eventData.repeats = (string)m["repeats"];
                    eventData.priority = (int)(long)m["priority"];
                    eventData.type = (string)m["type"];
                    eventData.eventConfigData.default_lang = (string)((IDictionary)m["config"])["default_lang"];
                    eventData.eventConfigData.delete = (int)(long)((IDictionary)m["config"])["delete"];
                    eventData.eventConfigData.disable = (int)(long)((IDictionary)m["config"])["disable"];

                    //* Set default language
                    var names = Enum.GetNames(typeof(SystemLanguage));
                    // Each SystemLanguage name found as a key in config becomes a banner entry
                    // under that name, for example English.
                    foreach(var n in names)
                    {
                        if(((IDictionary)m["config"]).Contains(n))
                        {
                            EventBannerData ebData = new EventBannerData();
                            ebData.language = n;
                            ebData.imgsd = (string)((IDictionary)((IDictionary)m["config"])[n])["imgsd"];
                            ebData.imghd = (string)((IDictionary)((IDictionary)m["config"])[n])["imghd"];
                            ebData.linkurl = (string)((IDictionary)((IDictionary)m["config"])[n])["linkurl"];
                            eventData.eventConfigData.eventBannerDatas.Add(n, ebData);
                        }
                    }


                    // set default banner language
                    string defaultLang = eventData.eventConfigData.default_lang;
                    // input the default banner if it is not defined in the server response
                    if(!eventData.eventConfigData.eventBannerDatas.ContainsKey(defaultLang))
                    {
                        // Reached only when default_lang is not a SystemLanguage name already
                        // added. When config still has an entry for it, that entry is added; a
                        // null result only logs a warning.
                        var config = (IDictionary)((IDictionary)m["config"])[defaultLang];
                        if(config != null)
                        {
                            EventBannerData ebData = new EventBannerData();
                            ebData.language = defaultLang;
                            ebData.imgsd = (string)config["imgsd"];
                            ebData.imghd = (string)config["imghd"];
                            ebData.linkurl = (string)config["linkurl"];
                            eventData.eventConfigData.eventBannerDatas.Add(defaultLang, ebData);
                        }
                        else
                        {
                            Debug.LogWarning("! No default language setting is found from event response");
                        }
                    }
                    // The event is kept even without any banner; loadEventBanner filters such
                    // events out later.
                    eventDatas.Add(eventData);

                    //* Check if the event data is cached
                    bool isSaved = false;
                    // A linear scan for a save with the same id. A new id gets a fresh save, which
                    // is written to disk at once.
                    foreach(EventSave eSave in eventSaves)
                    {
                        if(eSave.event_id == eventData.event_id)
                        {
                            isSaved = true;
                        }
                    }

                    if(!isSaved)
                    {
                        eventSaves.Add( new EventSave{
                            event_id = eventData.event_id
                        });
                        saveEventSaves();
                    }
                }

                if(OnQueryCompleted != null)
                {
                    OnQueryCompleted();
                }
            }
            else
            {
                Debug.LogWarning("! Event query failed: cannot intrepret response: " + response.Text);
            }
        }
    }

    /// <summary>
    /// Considers events whose server now falls between start_date and end_date, whose show limit is
    /// not yet reached, and which have a banner for the system language or for default_lang. The
    /// lowest priority value wins.
    /// </summary>
    public void loadEventBanner()
    {
        //** Only display when both query and login is completed
        if(eventDatas == null || !isLoggedIn)
        {
            return;
        }

        Debug.Log("- Seeking event banner to show");

        //** Depend on current condition to show a suitable banner
        string currentLang = Application.systemLanguage.ToString();
        EventData toShowEventData = null;
        EventSave toShowEventSave = null;
        foreach(EventData eventData in eventDatas)
        {
            // Reset for each event, because the fallback below may switch it to that event's
            // default_lang.
            var lang = Application.systemLanguage.ToString();
            // Ignore if the the event is expired
            if(eventData.now >= eventData.start_date && eventData.now <= eventData.end_date)
            {
                foreach(EventSave eventSave in eventSaves)
                {
                    if(eventSave.event_id == eventData.event_id)
                    {
                        // Ignore once repeat is exceeded
                        var repeats = 0;
                        // A numeric repeats caps the showings: "3" accepts shownCount values 0, 1
                        // and 2. A non-numeric value allows one showing. break leaves the save
                        // loop and skips the event.
                        if(Int32.TryParse(eventData.repeats, out repeats))
                        {
                            if(eventSave.shownCount >= repeats)
                            {
                                break;
                            }
                        }
                        else
                        {
                            if(eventSave.shownCount > 0)
                            {
                                break;
                            }
                        }

                        // Ignore if the banner for current language & default language is unavailable
                        bool isContinue = true;
                        if(!eventData.eventConfigData.eventBannerDatas.ContainsKey(lang))
                        {
                            // check if default language is existent
                            if(eventData.eventConfigData.eventBannerDatas.ContainsKey(eventData.eventConfigData.default_lang))
                            {
                                // Change the language to default language
                                lang = eventData.eventConfigData.default_lang;
                            }
                            else
                            {
                                isContinue = false;
                                // Fires for every event that lacks both languages, even when
                                // another event is shown in the end.
                                dispatchFailMsg("Language setting error");
                            }
                        }

                        // Final step: show event with higher priority
                        if(isContinue)
                        {
                            // priority rule: Low value -> shows first
                            if(toShowEventData == null || toShowEventData.priority > eventData.priority)
                            {
                                toShowEventData = eventData;
                                toShowEventSave = eventSave;
                                currentLang = lang;
                            }
                        }
                    }
                }
            }
        }

        //Load the texture with WWW
        if(toShowEventData != null)
        {
            // Loads the HD image and link of the chosen language.
            StartCoroutine(loadTexture(toShowEventSave, toShowEventData, toShowEventData.eventConfigData.eventBannerDatas[currentLang].imghd, toShowEventData.eventConfigData.eventBannerDatas[currentLang].linkurl));
        }
    }

    /// <summary>
    /// Only a successful download increments shownCount and saves it, so a failed download does not
    /// count as a showing.
    /// </summary>
    IEnumerator loadTexture(EventSave eventSave, EventData eventData, string bannerURL, string bannerLinkTo)
    {
        Debug.Log("- Try to load event texture: " + eventSave.event_id);
        WWW www = new WWW(bannerURL);
        // Yielding the WWW object waits until the download finishes.
        yield return www;

        if(www.error != null)
        {
            dispatchFailMsg(www.error);
        }
        else if(eventSave != null)
        {
            Debug.Log("- Successfully loaded event texture: " + eventSave.event_id);

            //** increase the eventSave.shownCount
            ++eventSave.shownCount;
            // The count is saved before listeners are told, so a showing is recorded even if a
            // handler throws.
            saveEventSaves();

            if(OnEventBannerLoadCompleted != null)
            {
                OnEventBannerLoadCompleted(www.texture, bannerLinkTo);
            }
        }
    }

    private void dispatchFailMsg(string error)
    {
        Debug.Log("- Banner loading error: " + error);
        if(OnEventBannerLoadFailed != null)
        {
            OnEventBannerLoadFailed(error);
        }
    }

    /// <summary>
    /// getURL("user", "a", "b") gives prefix?user/a/b; without parameters it gives prefix?user.
    /// </summary>
    private string getURL(string method, params string[] parameters)
    {
        string url = apiURLPrefix + "?" + method;
        if(parameters != null && parameters.Length > 0)
        {
            for(int i = 0; i < parameters.Length; i++)
            {
                url = url + "/" + parameters[i];
            }
        }
        return url;
    }
}
