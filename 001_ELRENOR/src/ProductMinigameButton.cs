/*
 * A product button whose work runs a minigame instead of looting at once. It follows the occupant
 * of its station: when that customer asks for items, the first asked product becomes the loot
 * product. A workStarting event for this button starts the minigame for that product. The normal
 * work-finished handling is emptied, and the ProductButton handling runs only when a minigame with
 * the recorded prefab name ends with a positive score.
 */
using System;
using UnityEngine;
using ELRENOR;

public class ProductMinigameButton : ProductButton
{
    [Header("Minigame Button")][SerializeField]
    private StartGame minigame;
    [SerializeField]
    private Station providedStation;

    private StartGameWithClient aGame;

    private string minigamePlayed;

    protected override void OnEnable()
    {
        base.OnEnable();
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.workStarting.AddListener(WorkStarting);
            events.customerItemRequest.AddListener(CustomerArrive);
        }

        GameEventSystem.Events.miniGameFinished.AddListener(OnMinigameFinished, this);
    }

    private void CustomerArrive(Customer customer)
    {
        if (customer != providedStation.occupant || customer.CurrentAskingProducts == null)
        {
            return;
        }

        if (customer.CurrentAskingProducts.Count <= 0)
        {
            return;
        }

        loot.product = customer.CurrentAskingProducts[0];
    }

    private void WorkStarting(GameButton gameButton)
    {
        if (gameButton == this)
        {
            PlayMinigame();
        }
    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
    }
    
    /// <summary>
    /// Without an occupant, or when the occupant asks for nothing, the click raises heroMistake and
    /// stops. Otherwise ProductButton's click handling is skipped, so no inventory slot is
    /// reserved, and the click events are raised here in the order productClicked,
    /// OnAnyGamebuttonClick, gameButtonClicked.
    /// </summary>
    public override void OnClicked()
    {
        if (providedStation.occupant != null)
        {
            if (providedStation.occupant.CurrentAskingProducts.Count <= 0)
            {
                GameEventSystem.Events.heroMistake.Invoke(this);
                return;
            }
        }
        else
        {
            GameEventSystem.Events.heroMistake.Invoke(this);
            return;
        }
        
        GameEventSystem.Events.productClicked.Invoke(this);
        GameEventSystem.Events.OnAnyGamebuttonClick.Invoke(this);
        OnClickedSFX();
        GameEventSystem.Events.gameButtonClicked.Invoke(this);
    }

    public void PlayMinigame()
    {
        aGame = new StartGameWithClient
        {
            gameToStart = minigame
        };

        Product asked = providedStation.occupant.CurrentAskingProducts[0];
        aGame.product = asked;
        aGame.Execute();
        // The prefab name is kept so that OnMinigameFinished can match the finished minigame by
        // name.
        minigamePlayed = minigame.gamePrefab.name;
    }

    private void OnMinigameFinished(MiniGame miniGame)
    {
        if (minigamePlayed != miniGame.name)
        {
            return;
        }
        else
        {
            if (miniGame.FinalScore <= 0)
            {
                return;
            }
        }

        base.OnWorkFinished(this);
    }
}
