/*
 * Drives the in-game stamina slider and the low-stamina alarm. Each stamina change shows or hides
 * a pulsing alert whose tween duration scales with the remaining stamina, and switches to a second
 * sound below a third of the threshold. Stamina power-ups launch a fly-off icon from the pickup's
 * screen position through a ring of reusable tweens. While playing, and while the ready flag is
 * clear, Update eases the slider toward the current stamina fraction during a countdown and
 * otherwise sets the slider to that fraction directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StaminaBar : MonoBehaviour
{
    public TweenScale alertScale;
    /// <summary>
    /// A percentage from 0 to 100 of staminaPerGame; it is divided by 100 wherever it is compared.
    /// </summary>
    public float alertStartPercentage;
    /// <summary>
    /// The alert tween duration at the threshold; alertEndDuration is the duration at zero stamina,
    /// and values between are interpolated linearly.
    /// </summary>
    public float alertStartDuration;
    public float alertEndDuration;
    public string alertSound;
    public string alertSound2;

    public UISlider slider;
    public AnimationCurve curve;
    /// <summary>
    /// Length of the slider ease and of the star effect, in seconds.
    /// </summary>
    public float duration;

    private float _currentDuration;
    private float _startSliderPos;
    
    private bool _readySliderAnimation;    
    public Camera ui_GAME_Camera;
    
    public List<TweenTransform> flyOff;
    public List<TweenColor> flyOffTweenColor;
    public List<UIButtonTween> flyOffButtonTween;
    public List<Transform> flyOffStart;
    public List<Transform> flyOffEnd;
    public Transform flyOffDest;
    /// <summary>
    /// Ring index shared by the parallel fly-off lists; it is incremented before use, so with
    /// several entries the first power-up uses index 1.
    /// </summary>
    private int _flyOffIndex;
    private Vector3 _flyOffDestPos;
    public ParticleSystem ps_SliderBarStar;                    // Stamina Star Effect on Slider Bar
    public ParticleSystem ps_SliderBarStarLayout;              // Stamina Star Frame Effect on Slider Bar

    private float staminaSliderBarEffTimeRemain;   // Effect time remain on Stamina Slider Bar, after receiving power-up effect, the Effect will continue until the time is zero

    public TweenScale addEff;

	void Awake()
	{
		GameController.OnStaminaChanged += HandleGameControllerOnStaminaChanged;
		GameController.OnGameStateChanged += HandleGameControllerOnGameStateChanged;
		PowerupsController.PowerupEvent += powerupEvent;
	}

	void OnDestroy()
	{
		GameController.OnStaminaChanged -= HandleGameControllerOnStaminaChanged;
		GameController.OnGameStateChanged -= HandleGameControllerOnGameStateChanged;
		PowerupsController.PowerupEvent -= powerupEvent;
	}

	private void HandleGameControllerOnGameStateChanged( GameController.gameState arg1, GameController.gameState arg2 )
	{
		// Reuses the stamina handler, so the alert and its sound match the current stamina on
		// entering play.
		if (arg2 == GameController.gameState.playing) {
		
			//when changing to playing state, we have to sync the slider to the current stamina value every time
			float currentStamina = GameController.GetInstance()._CurrentStamina;
			HandleGameControllerOnStaminaChanged (currentStamina);
		}
	}

	private void HandleGameControllerOnStaminaChanged( float obj )
	{
        // Example: staminaPerGame 100, alertStartPercentage 30, start 1, end 0.2, stamina 15. The
        // fraction 0.15 is below 0.3, so the duration is 0.2 + 0.8 × 15/30 = 0.6. Since 0.15 ≥
        // 0.099, alert1 plays. At stamina 5, 0.05 < 0.099 selects alert2.
        if (obj / GlobalSettings.GetInstance().staminaPerGame < alertStartPercentage/100) {
            alertScale.gameObject.SetActive(true);
            alertScale.duration = alertEndDuration + (alertStartDuration - alertEndDuration) * obj / (alertStartPercentage/100 * GlobalSettings.GetInstance().staminaPerGame);

            if (obj / GlobalSettings.GetInstance().staminaPerGame < alertStartPercentage/100 * 0.33f) {
                // play alert2
                if (!this.audio.isPlaying || this.audio.clip.name != alertSound2) {
                    this.audio.Stop();
                    this.audio.volume = PlayerData.settingsSoundVolume;
                    this.audio.clip = AudioContainer.getAudioClip(alertSound2);
                    this.audio.Play();
                }

            }
            else {
                // play alert1
                if (!this.audio.isPlaying || this.audio.clip.name != alertSound) {
                    this.audio.Stop();
                    this.audio.volume = PlayerData.settingsSoundVolume;
                    this.audio.clip = AudioContainer.getAudioClip(alertSound);
                    this.audio.Play();
                }
            }
        }
        else {
            alertScale.gameObject.SetActive(false);

            // stop sound alert
            if (this.audio.isPlaying)
                this.audio.Stop();
        }
	}

    /// <summary>
    /// Ignores non-stamina power-ups. It projects the pickup's world position to the screen with
    /// the main camera and then into the UI camera's world, zeroing z between the two steps.
    /// </summary>
    private void powerupEvent(PowerupsController.PowerupType powerupType, Vector3 worldPos, float val)
    {
        if (powerupType != PowerupsController.PowerupType.Stamina)
        {            
            return;
        }

        _readySliderAnimation = true;
        
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
        screenPos.z = 0;

        Vector3 iconPos = ui_GAME_Camera.ScreenToWorldPoint(screenPos);
        _flyOffIndex++;
        // Wraps at flyOff.Count; flyOffTweenColor and flyOffStart share this index, so they must
        // be at least as long.
        if (_flyOffIndex == flyOff.Count)
        {
            _flyOffIndex = 0;
        }
            
        flyOff[_flyOffIndex].transform.position = iconPos;
        flyOff[_flyOffIndex].transform.localScale = flyOffStart[_flyOffIndex].transform.localScale;
        // The tween's start marker is moved too, so the fly-off begins at the pickup.
        flyOffStart[_flyOffIndex].position = iconPos;

 
        flyOff[_flyOffIndex].Reset();
        flyOffTweenColor[_flyOffIndex].Reset();
        flyOff[_flyOffIndex].Play(true);
        flyOffTweenColor[_flyOffIndex].Play(true);     
                
    }

    /// <summary>
    /// The star particles emit at 5 per second while the remaining effect time is positive,
    /// counting down by frame time, and at 0 otherwise.
    /// </summary>
    private void sliderBarEffChecking()
    {
        if (staminaSliderBarEffTimeRemain > 0f)
        {
            staminaSliderBarEffTimeRemain -= Time.deltaTime;
            ps_SliderBarStarLayout.emissionRate = 5f;
            ps_SliderBarStar.emissionRate = 5f;
        }
        else
        {
            ps_SliderBarStarLayout.emissionRate = 0f;
            ps_SliderBarStar.emissionRate = 0f;
        }
    }

    /// <summary>
    /// Starts an ease from the current slider value over duration seconds, restarts the add-effect
    /// tweens, and clears the ready flag so that Update moves the slider again.
    /// </summary>
    private void startSliderAnimation()
    {
        staminaSliderBarEffTimeRemain = duration;
        _readySliderAnimation = false;
        _startSliderPos = slider.sliderValue;
        _currentDuration = duration;
        
        UITweener[] tweens = addEff.GetComponents<UITweener>();
        foreach(UITweener t in tweens)
        {
            t.Play(true);
            t.Reset();
            t.Play(true);
        }
    }

    void Start()
    {        
        // Points each fly-off end marker at flyOffDest once; flyOffEnd must be at least as long as
        // flyOff.
        for (int i = 0; i < flyOff.Count; i++)
        {
            flyOffEnd[i].position = flyOffDest.position;
        }
    }

    void Update()
    {    
        if (GameController.GetInstance().currentGameState == GameController.gameState.playing)
        {            
            //update stamina star effect
            sliderBarEffChecking();                  
            for (int i = 0; i < flyOff.Count; i++) {
            }
            if (!_readySliderAnimation)
            {
                if (_currentDuration > 0)
                {
                    _currentDuration -= Time.deltaTime;                                                        
                    // Example: duration 1, 0.25 s elapsed, curve(0.25) = 0.5, start 0.4, target
                    // 0.8, giving 0.4 + 0.5 × 0.4 = 0.6. The target is read again each frame, so
                    // stamina changes during the ease are followed.
                    slider.sliderValue = _startSliderPos + curve.Evaluate((duration - _currentDuration) / duration)
                            * ((GameController.GetInstance()._CurrentStamina / GlobalSettings.GetInstance().staminaPerGame) - _startSliderPos);
                }
                else
                {
                    // Once the countdown reaches zero, the slider tracks the stamina fraction
                    // directly.
                    slider.sliderValue = GameController.GetInstance()._CurrentStamina / GlobalSettings.GetInstance().staminaPerGame;
                }
            }
        }

    }
}
