/*
 * A glass station with stock. A click announces a product click, or starts the restock minigame
 * once stock is used up. Finished work puts a glass in a reserved cocktail slot, lowers stock and
 * flies the glass to the table, and a successful minigame adds restockQuantity back.
 */
using UnityEngine;
using UnityEngine.Events;
using ELRENOR;

public class GlassGameButton : ProductButton
{

	[SerializeField] private int restockQuantity;
	[SerializeField] private SFX arriveOnTableSFX;


	// Game to start
	public StartGame resultGame;
	private StartGameWithClient aGame;
	public CoctailController.CoctailType Type;
	private CoctailController.CoctailSlot currentSlot;

	private string minigamePlayed;

	protected override void OnEnable()
	{
		base.OnEnable();

		GameEventSystem.Events.miniGameFinished.AddListener(OnMinigameFinished, this);
	}

	/// <summary>
	/// Half transparent at zero stock and opaque otherwise. Buttons without stock keep their tint.
	/// </summary>
	private void SetProductTransparency()
	{
		if (hasStock)
		{
			float alpha = CurrentQuantity <= 0 ? 0.5f : 1f;

			materialControler.SetTint(new Color(1f, 1f, 1f, alpha));
		}
	}

	public override void OnClicked()
	{
		if (hasStock && CurrentQuantity <= 0)
		{
			StartMinigame();
			return;
		}
		GameEventSystem.Events.productClicked.Invoke(this);
		OnClickedSFX();
	}

	protected override void OnWorkFinished(GameButton theItemButton)
	{
		if (theItemButton != this) return;

		if (hasStock && CurrentQuantity <= 0)
		{
			StartMinigame();
			return;
		}


		//check if you have an empty glass
		CoctailController.CoctailSlot availableSlot = CoctailController.Instance.GetSlotForGlass();
		if (availableSlot == null)
		{
			// Theres no available slot for inventory
			Hero.Instance.OnHeroMistake(this);

			return;
		}

		// The found slot is marked available before a reserved slot is requested. A null reserved
		// slot ends the work with no glass and no stock change.
		availableSlot.Available = true;
		CoctailController.CoctailSlot slot = CoctailController.Instance.GetSlotForGlassReserved();
		if (slot == null)
		{

			return;
		}

		if (hasStock)
		{
			CurrentQuantity--;
			SetProductTransparency();

			// The hint is forced only when this work empties the stock while the tutorial flag is
			// still 0.
			if (CurrentQuantity == 0 && PlayerData.LoadInt("Glass_Tutorial_Showed", 0) == 0)
			{
				HintManager.Instance.ForceShowHint(this);
			}
		}

		onWorkFinishedSFX.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
		CoctailController.Instance.SpawnGlass(slot, Type);
		CoctailController.Instance.FlyAnimation(slot.SlotTransform.position, materialControler.GetSprite(), this, .5f, arriveOnTableSFX, false);


		// The spawned glass is shown only after the configured loot-to-tray travel duration plus
		// 200.
		CustomInvoke.Invoke(this, () => { slot.ObjectSpawned.SetActive(true); }, ScriptableObjectSingleton<GameParameters>.Instance.lootToTrayTravelDuration + 200);
	}
	private void StartMinigame()
	{
		// The flag is read before it is saved, so the first run after the hint starts as a
		// tutorial.
		var wasTutorial = PlayerData.LoadInt("Glass_Tutorial_Showed", 0) == 0;

		if (wasTutorial)
		{
			HintManager.Instance.HideHint();
			PlayerData.SaveInt("Glass_Tutorial_Showed", 1);
		}

		aGame = new StartGameWithClient
		{
			gameToStart = resultGame
		};
		aGame.Execute(false, wasTutorial);

		minigamePlayed = resultGame.gamePrefab.name;
	}

	private void OnMinigameFinished(MiniGame miniGame)
	{
		if (minigamePlayed != miniGame.name) return;

		// Timed minigames need a positive final score, and untimed ones restock regardless. With
		// restockQuantity 3 and stock 0, stock becomes 3 and the tint turns opaque.
		if (!miniGame.InfiniteTime)
		{
			if (miniGame.FinalScore <= 0) return;
		}

		ScriptableObjectSingleton<GameParameters>.Instance.RestockSFX.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
		CurrentQuantity += restockQuantity;
		SetProductTransparency();
		materialControler.FlickBlink();
	}
}
