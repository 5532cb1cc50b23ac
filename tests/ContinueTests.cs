/*
 * Drives a run to the continue prompt with Play.DieOnce and checks what a continue costs and what
 * it does. The price starts at 500 and doubles once a continue is paid. Payment comes only from
 * the selected currency. A wrong quiz answer closes the question without a continue. S shortens
 * the game-state names used in the asserts.
 */
using UnityEngine;
using Xunit;
using S = GameController.gameState;

public class ContinueTests
{
	[Fact]
	public void PayingCoinsContinuesTheRunFromTheCellPastTheDeathAtADoubledNextPrice()
	{
		Scene s = Play.Start();
		Play.DieOnce(s);
		RoadCell deathCell = s.player.currentCell;
		Assert.Equal(500, s.game.getContinuePrice());
		Play.Do(s, "click ContinueBtn");
		// Paying 500 leaves zero, so a fresh run starts with exactly that many coins.
		Assert.Equal(0, PlayerData.currency);
		Assert.Equal(S.resumeCountDown, s.game.currentGameState);
		// The run resumes in the cell after the death cell, in the direction of that cell's exit.
		Assert.Same(deathCell.getNext(deathCell.exitDirection), s.player.currentCell);
		// The countdown must reach playing within 4 s, and the distance must then keep rising.
		Play.Until(() => s.game.currentGameState == S.playing, 4);
		int distance = s.player.distanceTravelled;
		Play.Do(s, "wait 1");
		Assert.Equal(S.playing, s.game.currentGameState);
		Assert.True(s.player.distanceTravelled > distance);
		Assert.Equal(1000, s.game.getContinuePrice());
	}

	[Theory]
	[InlineData(CurrencyType.Coin, 500, 0, true)]
	[InlineData(CurrencyType.Coin, 499, 500, false)]
	[InlineData(CurrencyType.Gem, 0, 500, true)]
	[InlineData(CurrencyType.Gem, 500, 499, false)]
	public void TheContinueIsPaidFromItsOwnCurrencyOnlyWhenThereIsEnough(CurrencyType type, int coins, int gems, bool paid)
	{
		Scene s = Play.Start();
		Play.DieOnce(s);
		s.game.continueCurrencyType = type;
		PlayerData.currency = coins;
		PlayerData.gems = gems;
		// Exactly 500 of the chosen currency is enough, 499 is not, and the other currency's
		// balance never counts.
		Assert.Equal(paid, s.game.canContinue());
		Play.Do(s, "click ContinueBtn");
		Assert.Equal(paid ? S.resumeCountDown : S.askForContinue, s.game.currentGameState);
		Assert.Equal(coins - (paid && type == CurrencyType.Coin ? 500 : 0), PlayerData.currency);
		Assert.Equal(gems - (paid && type == CurrencyType.Gem ? 500 : 0), PlayerData.gems);
		// A refused continue stays at the prompt and opens the not-enough view for its own
		// currency.
		if (!paid) Assert.Equal(type == CurrencyType.Coin ? UIViewType.NotEnoughCoins : UIViewType.NotEnoughGems, s.menu.GetTopView());
	}

	[Fact]
	public void AWrongAnswerClosesTheQuestionWithoutAContinue()
	{
		Scene s = Play.Start();
		Play.DieOnce(s);
		QuestionContinueController quiz = (QuestionContinueController)Object.FindObjectOfType(typeof(QuestionContinueController));
		string right = quiz.multipleChoiceController.currentQuestion.answers[0];
		// FindIndex picks the first button whose label is not answers[0], the right answer.
		Play.Do(s, "click QuestionBtn" + quiz.questionBtns.FindIndex(b => b.uiLabel_ans.text != right));
		Assert.Equal(S.askForContinue, s.game.currentGameState);
		Assert.DoesNotContain(quiz.questionBtns, b => b.gameObject.activeSelf);
		// one answer per prompt: the right one after it is not taken
		quiz.clickedAns(0);
		Assert.Equal(S.askForContinue, s.game.currentGameState);
		Play.Do(s, "click DeclineBtn");
		// Declining at the prompt ends the game.
		Assert.Equal(S.gameOver, s.game.currentGameState);
	}
}
