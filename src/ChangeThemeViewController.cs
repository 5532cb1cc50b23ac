/*
 * Shows a theme-change panel with a progress map whenever a road theme change completes, and hides
 * it when the run ends. The theme-change event fills in the map and the theme name. Then Update,
 * while active and playing, reveals the distance label at 0.5 s and the coin count at 0.75 s, and
 * removes the view at 3 s. The map marks reached themes, pulses the current marker and animates
 * the current dotted line with a self-rescheduling Invoke chain that resetMap cancels. Leaving the
 * playing, paused or countdown states resets the map and closes the view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChangeThemeViewController : MonoBehaviour {
    /// <summary>
    /// Index of the last dot shown in the current line's animation; it wraps to zero after the last
    /// dot.
    /// </summary>
    private int _currentDot;
    private doterLinePackage _currentDoterLine;
    /// <summary>
    /// Seconds accumulated while the panel is active during play; each timed step in Update fires
    /// once as this crosses its threshold, and endAnimationsEnd sets it back to zero.
    /// </summary>
    private float timeSinceShowing;
    /// <summary>
    /// Set by startAnimationsEnd and cleared by endAnimationsEnd; while false the timer in Update
    /// does not advance.
    /// </summary>
    private bool active = false;
    /// <summary>
    /// One marker sprite per theme; this list and themeDoterLine are both indexed by the theme
    /// number.
    /// </summary>
    public List<UISlicedSprite> themeMarker = new List<UISlicedSprite>();
    /// <summary>
    /// Dotted-line objects per theme; setMapDoterLine and doterLineAnimation index it by theme
    /// number, so it needs an entry for every theme index that can arrive.
    /// </summary>
    public List<doterLinePackage> themeDoterLine = new List<doterLinePackage>();
    private int _currentTheme = -1;
    string enableMapMarker = "UI_icon_t3";
    string disableMapMarker = "UI_icon_t4";

    /// <summary>
    /// Serializable so each theme's dot list can be filled in the Inspector.
    /// </summary>
    [System.Serializable]
    public class doterLinePackage
    {
        public List<GameObject> doterLine;
    }
    public UILabel uiLabel_StageGetCoins;
    public UILabel uiLabel_DistanceToNext;
    public UILabel uiLabel_ThemeName;
    public UIViewComponent uiView;
    // Use this for initialization
    void Awake()
    {
        // Subscribing in Awake and unsubscribing in OnDestroy keeps the static events from calling
        // this object after it is destroyed.
        addListeners();
    }
    void OnDestroy()
    {
        removeListeners();
    }

    // Update is called once per frame
    void Update()
    {
        // The 3-second timeline only runs during play, so pausing freezes it.
        if (GameController.GetInstance().currentGameState == GameController.gameState.playing
            && active)
        {
            float oldtime = timeSinceShowing;
            timeSinceShowing += Time.deltaTime;
            // Each step fires once, only on the frame where the timer passes its threshold. For
            // example, with oldtime 0.48 and a frame of 0.03 s the timer becomes 0.51 and the
            // distance label starts.
            if (oldtime < 0.5f && timeSinceShowing >= 0.5f)
            {
                StartCoroutine("setDistanceLabel");
            }
            if (oldtime < 0.75f && timeSinceShowing >= 0.75f)
            {
                StartCoroutine("setStageGetCoins");
            }
            if (oldtime < 3.0f && timeSinceShowing >= 3.0f)
            {
                // Removing the view at 3 s ends the panel; the timer itself is zeroed only by
                // endAnimationsEnd.
                MenuController.GetInstance().RemoveView(UIViewType.ChangeTheme);
            }
        }
    }
    private void addListeners()
    {
        RoadController.OnThemeChangeCompleted += onThemeChangedCompleted;
        DialogEventController.OnMapTweeningFinish += onMapTweeningFinished;
        GameController.OnGameStateChanged += HandleGameControllerOnGameStateChanged;
    }

    private void removeListeners()
    {
        RoadController.OnThemeChangeCompleted -= onThemeChangedCompleted;
        DialogEventController.OnMapTweeningFinish -= onMapTweeningFinished;
        GameController.OnGameStateChanged -= HandleGameControllerOnGameStateChanged;
    }
    /// <summary>
    /// Marks reached themes, pulses the current one and then starts its dot animation. Theme 0
    /// enables every marker; otherwise markers up to and including currentTheme are enabled. For
    /// example, with five markers and currentTheme 2, markers 0 to 2 use the enabled sprite, 3 and
    /// 4 the disabled one, and only marker 2 plays its tweens.
    /// </summary>
    public void updateMap(int currentTheme)
    {
        for (int i = 0; i < themeMarker.Count; i++)
        {
            if (currentTheme == 0)
            {
                themeMarker[i].spriteName = enableMapMarker;
            }
            else if (i <= currentTheme)
            {
                themeMarker[i].spriteName = enableMapMarker;
            }
            else
            {
                themeMarker[i].spriteName = disableMapMarker;
            }
            TweenColor tc = themeMarker[i].GetComponent<TweenColor>();
            TweenScale ts = themeMarker[i].GetComponent<TweenScale>();
            if (i == currentTheme)
            {
                tc.enabled = true;
                ts.enabled = true;
                ts.Play(true);
                tc.Play(true);
            }
            else
            {
                // Non-current markers have their tweens reset and disabled, so a marker that
                // pulsed for an earlier theme stops animating.
                ts.Play(true);
                ts.Reset();
                tc.Play(true);
                tc.Reset();
                tc.enabled = false;
                ts.enabled = false;
            }
        }
        startDoterLineAnimation(currentTheme);
    }
    /// <summary>
    /// Cancelling any pending call first matters: doterLineAnimation reschedules itself, so without
    /// this a second chain would run alongside the first.
    /// </summary>
    private void startDoterLineAnimation(int currentTheme)
    {
        _currentDot = 0;
        _currentTheme = currentTheme;
        CancelInvoke("doterLineAnimation");
        setMapDoterLine();
        doterLineAnimation();
    }


    /// <summary>
    /// Reveals the current theme's dots one more at a time, every 0.1 s, by rescheduling itself.
    /// With four dots the frames show 1, 2, 3 and 4 dots, then restart at 1. It keeps going until
    /// resetMap or startDoterLineAnimation calls CancelInvoke.
    /// </summary>
    private void doterLineAnimation()
    {
        int totalDoter = themeDoterLine[_currentTheme].doterLine.Count;
        _currentDoterLine = themeDoterLine[_currentTheme];
        for (int i = 0; i < _currentDoterLine.doterLine.Count; i++)
        {
            _currentDoterLine.doterLine[i].SetActiveRecursively(i <= _currentDot);
        }
        _currentDot++;
        if (_currentDot >= _currentDoterLine.doterLine.Count)
        {
            _currentDot = 0;
        }
        Invoke("doterLineAnimation", 0.1f);
    }

    void setMapDoterLine()
    {
        for (int i = 0; i < themeDoterLine.Count; i++)
        {
            if (_currentTheme == 0)
            {
                enableDoterLine(true, i);
            }
            else
            {
                if (i == 0)
                {
                    enableDoterLine(false, i);
                }
                else
                {
                    enableDoterLine(i < _currentTheme, i);
                }
            }
        }
    }

    private void enableDoterLine(bool isEnable, int themeIndex)
    {
        for (int i = 0; i < themeDoterLine[themeIndex].doterLine.Count; i++)
        {
            themeDoterLine[themeIndex].doterLine[i].SetActiveRecursively(isEnable);
        }
    }


    /// <summary>
    /// Stops the dot animation and returns the map to a neutral look: the last animated line fully
    /// shown and every marker at scale 26 and white, with its tweens reset and disabled.
    /// </summary>
    public void resetMap()
    {
        CancelInvoke("doterLineAnimation");
        if (_currentDoterLine != null)
        {
            for (int i = 0; i < _currentDoterLine.doterLine.Count; i++)
            {
                _currentDoterLine.doterLine[i].SetActiveRecursively(true);
            }
        }

        for (int i = 0; i < themeMarker.Count; i++)
        {
            TweenColor tc = themeMarker[i].GetComponent<TweenColor>();
            TweenScale ts = themeMarker[i].GetComponent<TweenScale>();
            themeMarker[i].transform.localScale = new Vector3(26, 26, 26);
            themeMarker[i].color = new Color(1, 1, 1, 1);
            ts.Reset();
            tc.Reset();
            tc.enabled = false;
            ts.enabled = false;
        }
    }
    /// <summary>
    /// Fills the distance label with the length of one theme, distance per cell times cells per
    /// theme with an M suffix, and replays it as typed text.
    /// </summary>
    public IEnumerator setDistanceLabel()
    {
        uiLabel_DistanceToNext.enabled = false;
        uiLabel_DistanceToNext.text = (GlobalSettings.GetInstance().roadDistancePerCell * GlobalSettings.GetInstance().numCellsToSwitchTheme) + "M";
        TypewriterEffect twe;
        // A fresh TypewriterEffect is added each time so typing restarts from the first character;
        // any old one is destroyed first.
        if ((twe = uiLabel_DistanceToNext.GetComponent<TypewriterEffect>()) != null)
        {
            Destroy(twe);
        }
        uiLabel_DistanceToNext.gameObject.AddComponent<TypewriterEffect>().charsPerSecond = 50;
        // The label stays disabled for one fixed update, so the new effect is in place before the
        // text shows.
        yield return new WaitForFixedUpdate();
        uiLabel_DistanceToNext.enabled = true;
    }
    public IEnumerator setStageGetCoins()
    {
        uiLabel_StageGetCoins.enabled = false;
        // Shows the coin count the game controller reports for the last round.
        uiLabel_StageGetCoins.text = GameController.GetInstance().numCoinsUsedLastRound + "";
        TypewriterEffect twe;
        if ((twe = uiLabel_StageGetCoins.GetComponent<TypewriterEffect>()) != null)
        {
            Destroy(twe);
        }
        uiLabel_StageGetCoins.gameObject.AddComponent<TypewriterEffect>().charsPerSecond = 50;
        yield return new WaitForFixedUpdate();
        uiLabel_StageGetCoins.enabled = true;
    }
    /// <summary>
    /// Entry point for each completed theme change: the map first, then the view, then the
    /// localized name. Both labels are hidden so they stay blank until Update reveals them at 0.5 s
    /// and 0.75 s.
    /// </summary>
    private void onThemeChangedCompleted(RoadTheme rt)
    {
        updateMap(rt.themeIndex);
        MenuController.GetInstance().AddView(UIViewType.ChangeTheme);
        uiLabel_ThemeName.text = Localization.instance.Get(rt.themeName);
        uiLabel_DistanceToNext.enabled = false;
        uiLabel_StageGetCoins.enabled = false;
    }
    private void onMapTweeningFinished()
    {
        resetMap();
    }
    /// <summary>
    /// Acts only when the state leaves the in-run group of playing, pauseMenu and resumeCountDown
    /// for a state outside it; moving between those three, such as playing to pauseMenu, does
    /// nothing. arg1 is used as the old state and arg2 as the new one.
    /// </summary>
    private void HandleGameControllerOnGameStateChanged(GameController.gameState arg1, GameController.gameState arg2)
    {
        if (arg1 == GameController.gameState.playing || arg1 == GameController.gameState.pauseMenu || arg1 == GameController.gameState.resumeCountDown)
        {
            if (arg2 != GameController.gameState.playing && arg2 != GameController.gameState.pauseMenu && arg2 != GameController.gameState.resumeCountDown)
            {
                resetMap();
                if (active)
                {
                    endAnimationsEnd();
                }
                // The view is removed only if present, since the 3 s step may already have removed
                // it.
                if (MenuController.GetInstance().ContainsView(UIViewType.ChangeTheme))
                {
                    MenuController.GetInstance().RemoveView(UIViewType.ChangeTheme);
                }
            }
        }
    }
    private void startAnimationsEnd()
    {
        Debug.Log("start animation");
        active = true;
    }
    /// <summary>
    /// Clears the active flag, hides the view's object and zeroes the timer, so the next showing
    /// starts its timeline from 0.
    /// </summary>
    private void endAnimationsEnd()
    {
        Debug.Log("end animation");
        active = false;
        uiView.gameObject.SetActive(false);
        timeSinceShowing = 0f;
    }
}
