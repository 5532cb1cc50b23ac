using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The question bank for the continue quiz: deals a random question with its answers shuffled.
/// A choice's ID is the answer's index in the question, and index 0 is the right one.
/// </summary>
public class MultipleChoiceController : MonoBehaviour {
	public struct Choice {
		public int ID;
		public string text;
	}

	[System.Serializable]
	public class Question {
		public string text;
		public string[] answers;
	}

	public List<Question> questions = new List<Question> {
		new Question { text = "How many days are in a week?", answers = new string[] {"7", "5", "10"} },
		new Question { text = "Which is the largest planet?", answers = new string[] {"Jupiter", "Mars", "Venus"} },
		new Question { text = "What is 6 x 7?", answers = new string[] {"42", "36", "48"} },
		new Question { text = "Which animal is a mammal?", answers = new string[] {"Whale", "Shark", "Trout"} },
		new Question { text = "What colour do blue and yellow make?", answers = new string[] {"Green", "Purple", "Orange"} },
		new Question { text = "How many legs does a spider have?", answers = new string[] {"8", "6", "10"} }
	};

	public Question currentQuestion;

	public Choice[] nextQuestion(){
		currentQuestion = questions[Random.Range(0, questions.Count)];
		Choice[] choices = new Choice[currentQuestion.answers.Length];
		for (int i = 0; i < choices.Length; i++){
			choices[i].ID = i;
			choices[i].text = currentQuestion.answers[i];
		}
		for (int i = choices.Length - 1; i > 0; i--){
			int j = Random.Range(0, i + 1);
			Choice c = choices[i];
			choices[i] = choices[j];
			choices[j] = c;
		}
		return choices;
	}

	public bool isCorrect(int id){
		return currentQuestion != null && id == 0;
	}
}
