/*
 * A single-colour cocktail bottle with stock. Each click queues hero work, and finished work puts
 * a single-colour glass in a free cocktail slot. The pending counter tempQuantitiyValue keeps
 * queued clicks within stock, and clicks at empty stock open the restock minigame instead.
 */
using UnityEngine;
using ELRENOR;

public class SingleColorCocktailGameButton : ProductButton
{
    [Header("Sinble Color")]
    [SerializeField] private SpriteRenderer bottleSprite;
    [SerializeField] private MinigameRestocker minigameRestocker;

    [SerializeField] private SFX arriveOnTableSFX;

    private CoctailController.CoctailSlot slot;
    private int tempQuantitiyValue = 0;
    private bool blocked;

    public override void OnClicked()
    {
        if (hasStock)
        {
            if (CurrentQuantity <= 0)
            {
                minigameRestocker.StartMinigame();
                return;
            }

            // Each queued click lowers the pending count, which is raised by one when its work finishes.
            tempQuantitiyValue--;
        }

        // With stock 2 and two clicks queued, the counter is -2. A third click makes it -3, and 2
        // - 3 < 0, so that click is undone and ignored. Buttons without stock keep the counter at
        // 0.
        if (CurrentQuantity + tempQuantitiyValue < 0)
        {
            tempQuantitiyValue++;
            return;
        }

        GameEventSystem.Events.productClicked.Invoke(this);
        OnClickedSFX();
    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        if (theItemButton != this) return;

        // The work is done, so one pending reservation is released before the real decrement below.
        if (tempQuantitiyValue < 0) tempQuantitiyValue++;

        // With no free slot the work ends as a hero mistake, and stock is left unchanged.
        CoctailController.CoctailSlot slot = CoctailController.Instance.GetAvailableSlotForSingleColor();
        if (slot == null)
        {
            // Theres no available slot for inventory
            Hero.Instance.OnHeroMistake(this);

            return;
        }

        if (hasStock)
        {
            CurrentQuantity--;
            SetProductTransparency();
        }

        // An empty slot gets the first single-colour glass type, and a filled slot gets the
        // second.
        if (slot.Type == CoctailController.CoctailType.Empty)
        {
            slot.Type = CoctailController.CoctailType.SingleColorGlass1;
        }
        else
        {
            slot.Type = CoctailController.CoctailType.SingleColorGlass2;
        }

        onWorkFinishedSFX.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
        CoctailController.Instance.SpawnCoctails(slot.Type, true);
        CoctailController.Instance.FlyAnimation(slot.SlotTransform.position, bottleSprite.sprite, this, .5f, arriveOnTableSFX, true);
    }
}
