/*
 * Each time it is enabled, it rebuilds one button for each colour in StickerManager.bookColors
 * under this transform. It highlights the section header while the container is shown.
 */
using ELRENOR;
using UnityEngine;

public class BookColorContainerUI : ELRENORMono
{
    [SerializeField]
    private BookColorButtonUI colorButtonPrefab;

    [SerializeField]
    private MetaGameSectionHeaderUI header;

    private void OnEnable()
    {
        Initialize();
        header.SetSelected(true);
    }

    private void OnDisable()
    {
        header.SetSelected(false);
    }

    private void Initialize()
    {
        transformCached.DestroyAllChildren();

        foreach (var c in StickerManager.Instance.bookColors)
        {
            var button = Instantiate(colorButtonPrefab);
            button.InitWithColor(c);
            button.transform.SetParent(transformCached, false);
        }

        // Re-broadcasts the saved colour so the new buttons and other listeners, such as the book
        // material, show the current selection.
        GameEventSystem.Events.bookColorChanged.Invoke(StickerManager.GetBookColor());
    }
}
