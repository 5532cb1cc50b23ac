using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Continue by quiz: each time the continue prompt opens, a question is put on the QuestionBtns.
/// One answer per prompt; the right one continues the run, a wrong one only closes the quiz.
/// </summary>
public class QuestionContinueController : MonoBehaviour {
	public MultipleChoiceController multipleChoiceController;
	public UILabel uiLabel_question;
	public List<QuestionBtn> questionBtns = new List<QuestionBtn>();

	bool answered = true;

	void Awake(){
		GameController.OnGameStateChanged += onGameStateChanged;
	}

	void OnDestroy(){
		GameController.OnGameStateChanged -= onGameStateChanged;
	}

	void onGameStateChanged(GameController.gameState oldState, GameController.gameState newState){
		if (newState == GameController.gameState.askForContinue){
			showQuestion();
		}
	}

	public void showQuestion(){
		MultipleChoiceController.Choice[] choices = multipleChoiceController.nextQuestion();
		if (uiLabel_question != null) uiLabel_question.text = multipleChoiceController.currentQuestion.text;
		for (int i = 0; i < questionBtns.Count; i++){
			questionBtns[i].gameObject.SetActive(i < choices.Length);
			if (i < choices.Length) questionBtns[i].updateAnsLabel(choices[i]);
		}
		answered = false;
	}

	public void clickedAns(int id){
		if (answered || GameController.GetInstance().currentGameState != GameController.gameState.askForContinue){
			return;
		}
		answered = true;
		foreach (QuestionBtn btn in questionBtns){
			btn.gameObject.SetActive(false);
		}
		if (multipleChoiceController.isCorrect(id)){
			Debug.Log("Question answered right: continue");
			GameController.GetInstance().continueGame();
		} else {
			Debug.Log("Question answered wrong");
		}
	}
}
