/*
 * Lists which products unlock with each level balancing and reports, once per level number,
 * whether a level brings new products.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class ProductUnlockSettings : ScriptableObjectSingleton<ProductUnlockSettings>
{
    public List<ProductUnlockInfo> productUnlocks;

    /// <summary>
    /// Returns true only the first time a balancing with an entry is checked, saving a flag keyed
    /// by its level number so later calls return false. A balancing with no entry returns false and
    /// saves nothing.
    /// </summary>
    public bool HasNewProductsForBalancing(LevelBalancing balancing)
    {
        foreach (var productInfo in productUnlocks)
        {
            if (productInfo.balancing == balancing)
            {
                if (PlayerData.LoadInt("New_products_for_balancing" + balancing.levelNumber, 0) == 0)
                {
                    PlayerData.SaveInt("New_products_for_balancing" + balancing.levelNumber, 1);
                    return true;
                }
            }
        }

        return false;
    }
}

[Serializable]
public class ProductUnlockInfo
{
    public LevelBalancing balancing;
    public List<Product> newProducts;
}
