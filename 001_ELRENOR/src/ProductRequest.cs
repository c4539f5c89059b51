/*
 * A hero service listing requested products. For a single product the balloon shows the assigned
 * BalloonSprite, or the product's sprite when none is set; with several products it shows the
 * first one's sprite. SetBalloonSprite is overridden to ignore any change.
 */
using System;
using System.Collections.Generic;
using ELRENOR.Core;
using UnityEngine;

public class ProductRequest : HeroService
{
    public List<Product> products;

    public bool ShouldRaiseCustomerHand;
    public override Sprite GetBalloonSprite()
    {
        if (products.Count < 1)
        {
            Debug.LogErrorFormat("Add some products to {0}", name);
            return null;
        }

        if (products.Count <= 1)
        {
            if (BalloonSprite == null)
                return products[0].sprite;
            return BalloonSprite;
        }
        
        return products[0].sprite;
        
    }

    public override void SetBalloonSprite(Sprite sprite)
    {
    }
}
