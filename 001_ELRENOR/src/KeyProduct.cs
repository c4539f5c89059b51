/*
 * Key product button tied to a Bell. When clicked while empty it sends the hero to that bell, and
 * each restock makes it blink. Two in-game cheats refill stock.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public class KeyProduct : ProductButton
{
    [SerializeField]
    private Bell bell;

    protected override void OnEnable()
    {
        base.OnEnable();

        using(GameEventSystem.Context(this))
        {
            var Events = GameEventSystem.Events;
            Events.miniGameSuccess.AddListener(OnMinigameSuccessForRestock);
        }
    }

    private void OnMinigameSuccessForRestock(int value)
    {
    }

    public override void OnClicked()
    {
        base.OnClicked();

        // Checked after the base click handling, so an empty key sends the hero to the serialized
        // bell.
        if (CurrentQuantity == 0)
			Hero.Instance.MoveHeroToGameButton(bell);
    }

    public override void OnRestock(Restock restock)
    {
        base.OnRestock(restock);

        FlickBlink();
    }

    [CheatFunction(CheatCategory.InGame)]
    public static void RestockKeys()
    {
        // Only the one KeyProduct that FindObjectOfType returns is filled, even if several exist.
        KeyProduct keyProduct = FindObjectOfType(typeof(KeyProduct)) as KeyProduct;

        if (keyProduct == null)
        {
            Debug.LogError("There is no key product on scene");
            return;
        }

        keyProduct.CurrentQuantity = keyProduct.maxQuantity;
    }

    [CheatFunction(CheatCategory.InGame)]
    public static void RestockAll()
    {
        ProductButton[] productButtons = FindObjectsOfType<ProductButton>();
        foreach(ProductButton productButton in productButtons)
        {
            // Buttons without stock are skipped.
            if (productButton.hasStock)
                productButton.CurrentQuantity = productButton.maxQuantity;
        }
    }
}
