/*
 * Restocks fruit through a cutting minigame. A click resets the restock quantity and is passed on
 * only when some active item button is below its maximum. Finishing work launches the minigame and
 * stores its prefab name. When that game finishes with a positive success score, the quantity
 * comes from the matching table entry, the restock event fires and every restocked button blinks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LimeCutRestocker : RestockButton
{
    /// <summary>
    /// Maps a minigame success score to restock amounts; BonusRestockAmount applies while the
    /// static FruitCutBonus is positive.
    /// </summary>
    [Serializable]
    public class RestockForHearts
    {
        public int Hearts;
        public int RestockAmount;
        public int BonusRestockAmount;
    }

    [SerializeField] private StartGame minigame;
    [SerializeField] private ProductButton cash;
    [SerializeField] private List<LevelVisibility> objectsToCut;
    [SerializeField] private RestockForHearts[] restockForHears;
	public static int FruitCutBonus;

    public List<LevelVisibility> ObjectsToCut
    {
        get
        {
            return objectsToCut;
        }
    }
    private string minigamePlayed;

    protected override void OnEnable()
    {
        base.OnEnable();
        using (ELRENOR.GameEventSystem.Context(this))
        {
            var m_EventHolder = ELRENOR.GameEventSystem.Events;
            m_EventHolder.miniGameFinished.AddListener(OnMinigameFinished);
        }
    }

    void OnMinigameFinished(MiniGame minigame)
    {
        if(minigamePlayed == (minigame.name) && minigame.SucceedEventScore > 0)
        {
            RestockForHearts restockHeart = restockForHears.FirstOrDefault(x => x.Hearts == minigame.SucceedEventScore);
            if(restockHeart != null)
            {
                restock.quantity = FruitCutBonus > 0 ? restockHeart.BonusRestockAmount : restockHeart.RestockAmount;
            }
            else
            {
                // When no entry matches the score, one item is restocked and an error is logged; a
                // table with 1 and 3 hearts and a score of 2 gives a quantity of 1.
                restock.quantity = 1;
                Debug.LogError("Wrong succeed amount in the LimeCut");
            }
            ELRENOR.GameEventSystem.Events.restock.Invoke(restock);
            foreach (var itemButton in restock.itemButtons)
            {
                itemButton.FlickBlink();
            }
        }

    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        if(theItemButton != this)
        {
            return;
        }

        StartGame game = minigame;
        StartGameWithClient aGame = new StartGameWithClient
        {
            gameToStart = game
        };
        minigamePlayed = aGame.gameToStart.gamePrefab.name;
        aGame.Execute();
    }

    public override void OnClicked()
    {
        // The quantity starts at zero on every click and is set only when the minigame succeeds.
        restock.quantity = 0;

        if (CheckRestockIsFull())
        {
            return;
        }
        
        ELRENOR.GameEventSystem.Events.restockClicked.Invoke(this);
        OnClickedSFX();
    }

    private bool CheckRestockIsFull()
    {
        // Buttons with activeSelf false are skipped, and a single active button below its maximum
        // means the restock is not full.
        foreach (ItemButton itemButton in restock.itemButtons)
        {
            if (itemButton.gameObject.activeSelf && itemButton.CurrentQuantity != itemButton.maxQuantity)
            {
                return false;
            }
        }

        return true;
    }
}
