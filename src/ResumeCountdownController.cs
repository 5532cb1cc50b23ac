/*
 * Runs the resume countdown: OnEnable starts it only in the resumeCountDown state, Update ticks
 * the label down once per second with a tween and a sound, and when time runs out it hides the
 * label and sends Unpause if the state is still resumeCountDown.
 */
using UnityEngine;

public class ResumeCountdownController : MonoBehaviour {
	public UITweener[] countDownTweens;
	public UILabel countDownLabel;
	public int startSeconds;
	private int currentSeconds;
	private float currentDelta;
	private bool countDownActive;
	public string sfx="ui_on_off_items";
	
	void Awake(){

	}
	
	void OnDestroy(){

	}
	
	void Update () {
		if (countDownActive){
			currentDelta -= Time.deltaTime;
			if (currentDelta < 0){
				countDownLabel.gameObject.SetActive(false);
				if (GameController.GetInstance().currentGameState == GameController.gameState.resumeCountDown){
					GameController.GetInstance().guiEvent(GuiEvents.GuiEventType.Unpause);
				}
				countDownActive = false;
			} else if ((int)(currentDelta+1f) < currentSeconds){
				currentSeconds = (int) (currentDelta+1f);
				countDownLabel.text = currentSeconds.ToString();
				for (int i=0; i<countDownTweens.Length; i++){
					countDownTweens[i].Reset();
					countDownTweens[i].Play(true);
				}
				AudioController.GetInstance().uiAudio.PlayOneShot(AudioContainer.getAudioClip(sfx));
			}
		}
	}

	void OnEnable(){
		countDownLabel.gameObject.SetActive(false);
		countDownActive = false;
		if (GameController.GetInstance().currentGameState == GameController.gameState.resumeCountDown){
			countDownLabel.gameObject.SetActive(true);
			currentDelta = startSeconds - 0.001f;
			currentSeconds = startSeconds;
			countDownActive = true;
			countDownLabel.text = currentSeconds.ToString();
			for (int i=0; i<countDownTweens.Length; i++){
				countDownTweens[i].Reset();
				countDownTweens[i].Play(true);
			}
			AudioController.GetInstance().uiAudio.PlayOneShot(AudioContainer.getAudioClip(sfx));
		}
	}
	
}
