/*
 * One colour swatch button for the sticker book. It shows its selection marker when its colour
 * matches the saved book colour or any colour broadcast on bookColorChanged. Pressing it
 * broadcasts its colour, then saves it.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class BookColorButtonUI : MonoBehaviour
{
    private Color _color;

    [SerializeField]
    private GameObject selectionGameObject;

    [SerializeField]
    private Image image;

    private void OnEnable()
    {
        // Registered with this component, so OnDisable can drop it through
        // UnregisterFromAllEvents(this).
        GameEventSystem.Events.bookColorChanged.AddListener(OnBookColorChanged, this);
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void InitWithColor(Color aColor)
    {
        _color = aColor;

        image.color = _color;

        // Exact Color equality decides the initial marker state.
        if (StickerManager.GetBookColor() == _color)
        {
            selectionGameObject.SetActive(true);
        }
        else
        {
            selectionGameObject.SetActive(false);
        }
    }

    public void OnButtonPressed()
    {
        // The broadcast comes before the save, so a listener that calls GetBookColor during the
        // event still sees the old colour.
        GameEventSystem.Events.bookColorChanged.Invoke(_color);
        StickerManager.SaveBookColor(_color);
    }

    private void OnBookColorChanged(Color arg0)
    {
        if (arg0 == _color)
        {
            selectionGameObject.SetActive(true);
        }
        else
        {
            selectionGameObject.SetActive(false);
        }
    }
}
