/*
 * Puts a decoration on a drink that a customer has asked for. When the hero finishes work on this
 * button, ContainsProduct compares the shared CoctailController request list with the decorated
 * results and collects the undecorated products to look for. The last matching product in the
 * hero's inventory is then replaced in its slot by the decorated version while a flying-decoration
 * animation plays. The acceptable and result lists are paired by index. A success consumes one
 * item and raises stock and decoration events; a failed check counts as a mistake.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;

public class DecorGameButton : ProductButton
{
    public enum DecoButtonType
    {
        Lime,
        Umbrella,
        Cherry,
        Mint,
        Orange,
        Strawberry,
        Pineapple,
        Twist
    }

    [SerializeField] private Sprite flyingDecoSprite;
    /// <summary>
    /// Undecorated products this button accepts; entry i becomes entry i of resultProductsList once
    /// decorated.
    /// </summary>
    [SerializeField] private List<Product> acceptableProductsList;
    [SerializeField] private List<Product> resultProductsList;
    /// <summary>
    /// Scratch list that ContainsProduct rebuilds with the undecorated products to search for.
    /// </summary>
    private List<Product> lookingForTheseProducts = new List<Product>();
    [SerializeField] private DecoButtonType decoType;
    [SerializeField] private SFX arriveOnTableSFX;
    /// <summary>
    /// Set on all sibling buttons when a two-decoration cocktail is first found; ContainsProduct
    /// clears it on this button on a later successful check.
    /// </summary>
    [HideInInspector] public bool decoOnce;
    [SerializeField] private DecorGameButton[] buttons;

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        if (theItemButton != this)
        {
            return;
        }

        // Cleared before ContainsProduct fills it again, so entries from an earlier attempt are
        // not reused.
        lookingForTheseProducts.Clear();
        if (!ContainsProduct(resultProductsList))
        {
            MistakeCall();
            return;
        }

        if (!Hero.Instance.Inventory.ContainsProduct(lookingForTheseProducts))
        {
            MistakeCall();
            return;
        }

        Product productToDecorate = Hero.Instance.Inventory.GetProducts(lookingForTheseProducts).Last();
        Inventory inventory = Hero.Instance.Inventory;
        // Finds the index of the first slot holding that product, so the slot can be rewritten in
        // place and the loot animation can target that index.
        int ind = System.Array.IndexOf(inventory.inventorySlots.ToArray(), inventory.inventorySlots.First(x => x._product == productToDecorate));
        Inventory.Slot slot = inventory.GetSlotAt(ind);
        // Maps the product to its decorated form by index; for example, acceptable entry 2 becomes
        // result entry 2.
        int productIndex = acceptableProductsList.IndexOf(productToDecorate);
        slot._product = resultProductsList[productIndex];
        Tray.Instance.FakeProductLootAnimation(transform.position, slot, ind, flyingDecoSprite);

        Consume();

    }

    void Consume()
    {
        ConsumeItem();
        ELRENOR.GameEventSystem.Events.productButtonConsumed.Invoke(this);
        ELRENOR.GameEventSystem.Events.barStockObjectiveEvent.Invoke(CurrentQuantity);
        ELRENOR.GameEventSystem.Events.decoApplied.Invoke(decoType);
    }
    public override void OnClicked()
    {
        ELRENOR.GameEventSystem.Events.productClicked.Invoke(this);
        OnClickedSFX();
    }

    /// <summary>
    /// Does the same swap on an unfinished cocktail in the CoctailController instead of the
    /// inventory. The sprite change is delayed by lootToCocktailTravelDuration so that it appears
    /// when the flying decoration arrives.
    /// </summary>
    void TryToDecoMixingCocktail()
   {
           UnfinishedCoctail cocktail = Singleton<CoctailController>.Instance.ContainsProducts(lookingForTheseProducts);
            if (cocktail == null)
            {
                MistakeCall();
                return;
            }
          
            lookingForTheseProducts.Clear();
            Product productToDecorate = cocktail.loot.product;
            int productIndex = acceptableProductsList.IndexOf(productToDecorate);
            Singleton<CoctailController>.Instance.FlyAnimation(cocktail.transform.position, flyingDecoSprite, this, 2, arriveOnTableSFX);
            cocktail.loot.product = resultProductsList[productIndex];
            CustomInvoke.Invoke(this, () => {
                cocktail.SetSprite(cocktail.loot.product.sprite, decoType);
            }, ScriptableObjectSingleton<GameParameters>.Instance.lootToCocktailTravelDuration);


            Consume();
   }

    /// <summary>
    /// Returns false for an empty list. For the first requested product found in the given list, it
    /// adds acceptable entry i for every result entry i that is currently requested, then returns
    /// true. If any of the first four TwoDecoCocktails is requested and decoOnce is not set, it
    /// also adds acceptable entry 0 and sets decoOnce on all buttons. For example, a request for
    /// result 1 yields {acceptable 1}.
    /// </summary>
    public bool ContainsProduct(List<Product> products)
    {
        if(products.Count < 1)
        {
            return false;
        }
        foreach (var product in CoctailController.CurrentAskingProducts)
        {
            if (products.Any(o => o == product))
            {
                for (int i = 0; i < resultProductsList.Count; i++)
                {
                    if (CoctailController.CurrentAskingProducts.Contains(resultProductsList[i]))
                    {
                        lookingForTheseProducts.Add(acceptableProductsList[i]);
                    }
                }
                if(CoctailController.CurrentAskingProducts.Contains(CoctailController.Instance.TwoDecoCocktails[0]) || CoctailController.CurrentAskingProducts.Contains(CoctailController.Instance.TwoDecoCocktails[1]) || CoctailController.CurrentAskingProducts.Contains(CoctailController.Instance.TwoDecoCocktails[2]) || CoctailController.CurrentAskingProducts.Contains(CoctailController.Instance.TwoDecoCocktails[3]))
                {
                    if (!decoOnce)
                    {
                        lookingForTheseProducts.Add(acceptableProductsList[0]);
                        SetAllButtonsToA(true);
                        return true;
                    }
                }
                decoOnce = false;
                
                return true;
            }
        }
        return false;
    }

    void MistakeCall()
    {
        Hero.Instance.FakeMistake();
        ErrorBlink();
    }

    void SetAllButtonsToA(bool value)
    {
        foreach (var btn in buttons)
        {
            btn.decoOnce = value;
        }
    }

    /// <summary>
    /// The hero can work on this button only while stock remains.
    /// </summary>
    public override bool CanHeroWorkOnButton(Hero hero)
    {
        return CurrentQuantity > 0;
    }
}
