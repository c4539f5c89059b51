/*
 * Restocks juice buttons through a minigame. A click is passed on only when some active juice is
 * below its maximum, and finishing work on this button launches the configured game and stores its
 * prefab name. When that game finishes with a final score of at least 1, every active juice is
 * restocked from the table entry whose Hearts equals the success score.
 */
using System.Linq;
using UnityEngine;

public class JuiceRestocker : RestockButton
{
    /// <summary>
    /// Static; any positive value switches every juice restock to BonusRestockAmount.
    /// </summary>
    public static int UpgradeModificator;
    [SerializeField] private StartGame game;
    [SerializeField] private JuiceItemButton[] juices;
    /// <summary>
    /// Uses LimeCutRestocker's heart-to-amount table; a success score of 2 picks the entry with
    /// Hearts 2, and a score with no entry restocks nothing.
    /// </summary>
    [SerializeField] private LimeCutRestocker.RestockForHearts[] restockForHears;
    private string gameName;

    protected override void OnEnable()
    {
        base.OnEnable();
        using (ELRENOR.GameEventSystem.Context(this))
        {
            var m_EventHolder = ELRENOR.GameEventSystem.Events;
            m_EventHolder.miniGameFinished.AddListener(OnMinigameSuccess);
        }
    }

    public override void OnClicked()
    {
        bool allJuicesAreFull = true;
        foreach (JuiceItemButton juice in juices)
        {
            if (juice.gameObject.activeInHierarchy && (juice.CurrentQuantity < juice.maxQuantity))
            {
                allJuicesAreFull = false;
            }
        }
        
        if(allJuicesAreFull)
        {
            return;
        }

        ELRENOR.GameEventSystem.Events.restockClicked.Invoke(this);
        OnClickedSFX();
    }

    void OnMinigameSuccess(MiniGame game)
    {
        if(game.name != gameName)
        {
            return;
        }

        if (game.FinalScore < 1)
        {
            return;
        }

        foreach (JuiceItemButton t in juices)
        {
            LimeCutRestocker.RestockForHearts restock = restockForHears.FirstOrDefault(x => x.Hearts == game.SucceedEventScore);

            if (t.gameObject.activeInHierarchy && restock != null)
            {
                t.RestockJuice(UpgradeModificator > 0 ? restock.BonusRestockAmount : restock.RestockAmount);
            }
        }
    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        if(theItemButton != this)
        {
            return;
        }

        StartGameWithClient aGame = new StartGameWithClient
        {
            gameToStart = game
        };
        
        gameName = aGame.gameToStart.gamePrefab.name;
        aGame.Execute();
    }
}
