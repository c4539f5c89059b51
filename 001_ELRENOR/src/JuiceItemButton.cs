/*
 * A juice ingredient button that shows a full or empty sprite based on its quantity. Any quantity
 * change on this button swaps the sprite and reports the stock, and becoming empty lets the hint
 * show. Restocking adds the amount, blinks, hides the hint and plays the restock sound.
 */
using UnityEngine;

public class JuiceItemButton : IngredientButton
{
    [SerializeField] private Sprite fullJuiceSprite, emptyJuiceSprite;
    [SerializeField] private ELRENOR.SFX restockSound;

    protected override void OnEnable()
    {
        base.OnEnable();
        HideHint = true;
    }

    public void ChangeState(bool full)
    {
        materialControler.GetSpriteRenderer().sprite = full ? fullJuiceSprite : emptyJuiceSprite;
        materialControler.UpdateData();

        if (!full)
        {
            HideHint = false;
        }
    }

    public void RestockJuice(int amount)
    {
        CurrentQuantity += amount;
        FlickBlink();
        HideHint = true;
        ELRENOR.SFXSingletonPlayer.Instance.Play(restockSound, audioMixerGroup);
    }

    protected override void OnQuantityChange(ItemButton button)
    {
        if(button != this)
        {
            return;
        }
        ChangeState(CurrentQuantity > 0);
        ELRENOR.GameEventSystem.Events.barStockObjectiveEvent.Invoke(CurrentQuantity);
    }
}
