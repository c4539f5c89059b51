/*
 * Starts the bottle restock minigame on request. When that same game finishes with a positive
 * success score, every listed bottle button is restocked with that score. The very first start
 * saves a PlayerData flag and passes firstTime to Execute.
 */
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

public class MinigameRestocker : MonoBehaviour
{
    [SerializeField] private StartGame resultGame;
    [SerializeField] private List<ItemButton> bottlesButtons;
    private StartGameWithClient aGame;

    private string minigamePlayed;

    void OnEnable()
    {
        GameEventSystem.Events.miniGameFinished.AddListener(OnMinigameFinished, this);
    }
    public void StartMinigame()
    {
        // The flag is read before it is saved, so firstTime is true only for the call that saves
        // it.
        bool firstTime = PlayerData.LoadInt("Bottle_Tutorial_Showed", 0) == 0;
        if (firstTime)
        {
            PlayerData.SaveInt("Bottle_Tutorial_Showed", 1);
        }

        aGame = new StartGameWithClient
        {
            gameToStart = resultGame,
        };
        
        aGame.Execute(false, firstTime);
        minigamePlayed = resultGame.gamePrefab.name;
    }

    void OnMinigameFinished(MiniGame game)
    {
        if (minigamePlayed != game.name)
        {
            return;
        }
        
        if (game.SucceedEventScore <= 0)
        {
            return;
        }

        foreach (ItemButton itemButton in bottlesButtons)
        {
            itemButton.RestockAfterMinigameFinished(game.SucceedEventScore);
        }
    }
}
