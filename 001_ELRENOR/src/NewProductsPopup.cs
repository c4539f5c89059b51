/*
 * Lists the products unlocked for a given level balancing and closes after a fixed delay. Init
 * takes the first unlock entry whose balancing matches, picks a singular or plural localized
 * heading, and clones the prefab image once per product. If no entry matches, the heading and
 * images are left as they are. Either way, the timed fade-and-close coroutine starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class NewProductsPopup : PopupBaseWindow
{
    [SerializeField] private Image unlockedProductPrefab;
    [SerializeField] private ProductUnlockSettings productUnlockSettings;
    [SerializeField] private TextMeshProUGUI unlockedText;
    [SerializeField] private string unlockedProductKey;
    [SerializeField] private string unlockedProductsKey;
    [SerializeField] private float stayTime = 3f;

    private System.Action onClose;

    public void Init(LevelBalancing balancing, System.Action closeCallback)
    {
        onClose += closeCallback;

        foreach (var productInfo in productUnlockSettings.productUnlocks)
        {
            if (productInfo.balancing == balancing)
            {
                // Example: two new products select unlockedProductsKey; one product, or none,
                // selects unlockedProductKey.
                unlockedText.text = (productInfo.newProducts.Count > 1) ? Localization.Localize(unlockedProductsKey) : Localization.Localize(unlockedProductKey);

                foreach (var newProduct in productInfo.newProducts)
                {
                    // Clones go under the prefab's own parent and are activated explicitly, so the
                    // prefab serves as the template.
                    var productImage = Instantiate(unlockedProductPrefab, unlockedProductPrefab.transform.parent);
                    productImage.sprite = newProduct.sprite;
                    productImage.gameObject.SetActive(true);
                }
                break;
            }
        }

        StartCoroutine(CloseCoroutine());
    }

    private IEnumerator CloseCoroutine()
    {
        yield return new WaitForSeconds(stayTime);

        CameraGroup.Instance.FadeCamera(true, 0.5f);
        yield return new WaitForSeconds(InGameCinematicSceneLoader.FadeInTime);

        if (onClose != null)
        {
            onClose();
        }
        ForceClose();
    }
}
