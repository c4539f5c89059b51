/*
 * An ingredient button whose click opens the restock minigame once stock is used up, and whose
 * ConsumeItem lowers stock by one, never below zero, then refreshes transparency.
 */
using UnityEngine;
using ELRENOR;

public class DrinkIngredientButton : IngredientButton
{
	public StartGame resultGame;

	[SerializeField] private int restockQuantity;
	[SerializeField] private MinigameRestocker minigameRestocker;

	private StartGameWithClient aGame;
	private string minigamePlayed;

	public override void OnClicked()
	{
		if (hasStock && CurrentQuantity <= 0)
		{
			minigameRestocker.StartMinigame();
			return;
		}

		base.OnClicked();
	}

	public override void ConsumeItem()
	{
		if (hasStock && CurrentQuantity > 0)
		{
			CurrentQuantity--;
			SetProductTransparency();
		}
	}
}
