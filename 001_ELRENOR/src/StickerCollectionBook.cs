/*
 * Tints the book's material with each colour broadcast on bookColorChanged while this component is
 * enabled.
 */
using ELRENOR;
using UnityEngine;

public class StickerCollectionBook : MonoBehaviour
{
    [SerializeField]
    private Material material;

    private void OnEnable()
    {
        GameEventSystem.Events.bookColorChanged.AddListener(ChangeColor, this);
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void ChangeColor(Color newColor)
    {
        material.color = newColor;
    }
}
