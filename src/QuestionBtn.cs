/*
 * Answer button: updateAnsLabel stores a choice and shows its text on the label, and a click
 * reports that choice's ID to the assigned QuestionContinueController.
 */
using UnityEngine;

public class QuestionBtn : MonoBehaviour {

	public QuestionContinueController questionContinueController;

	private MultipleChoiceController.Choice currentChoice;

	public UILabel uiLabel_ans;

	void OnClick()
	{
		// The ans btn get clicked
		clicked();
	}

	private void clicked(){		
		questionContinueController.clickedAns( currentChoice.ID );
	}

	public void updateAnsLabel(MultipleChoiceController.Choice choice)
	{
		currentChoice = choice;
		updateLabel();
	}

	private void updateLabel()
	{
		Debug.Log(currentChoice.text);
		uiLabel_ans.text = currentChoice.text;
	}
}
