using UnityEngine;

public static class UI_Helper
{
    /// <summary>
    /// Instantiates a UI prefab under parent and gives the copy the prefab's anchors, pivot, size,
    /// position, rotation and scale, so it is laid out in parent as the prefab was.
    /// </summary>
    public static T PopUIPrefabWithAnchors<T>(T prefab, Transform parent) where T : Component
    {
        T instance = Object.Instantiate(prefab, parent, false);
        ApplyRectTransformOnGameObject(instance.gameObject, prefab.GetComponent<RectTransform>());
        return instance;
    }

    /// <summary>
    /// Copies the layout values of rectTransform onto the gameObject's RectTransform. Nothing
    /// happens when either has no RectTransform.
    /// </summary>
    public static void ApplyRectTransformOnGameObject(GameObject gameObject, RectTransform rectTransform)
    {
        RectTransform target = gameObject.GetComponent<RectTransform>();
        if (!target || !rectTransform)
        {
            return;
        }

        target.anchorMin = rectTransform.anchorMin;
        target.anchorMax = rectTransform.anchorMax;
        target.pivot = rectTransform.pivot;
        target.sizeDelta = rectTransform.sizeDelta;
        target.anchoredPosition = rectTransform.anchoredPosition;
        target.localRotation = rectTransform.localRotation;
        target.localScale = rectTransform.localScale;
    }
}
