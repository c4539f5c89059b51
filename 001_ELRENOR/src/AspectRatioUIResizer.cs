/*
 * At Start, picks the configured entry whose width/height ratio is closest to the screen's. It
 * then either deactivates this object or resizes its RectTransform from that entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AspectRatioUIResizer : MonoBehaviour
{
    [SerializeField] private List<AspectRatioResizeInfo> resizeInfos;

    [Serializable]
    public class AspectRatioResizeInfo
    {
        [SerializeField] private int screenWidth;
        [SerializeField] private int screenHeight;

        public float width;
        public float height;
        public bool hidden;

        public float AspectRatio => (float) screenWidth / screenHeight;
    }

    void Start()
    {
        ApplyResize();
    }

    private AspectRatioResizeInfo GetNearestResizeInfo(float screenRatio)
    {
        // Ties keep list order because OrderBy is stable, and an empty list makes First throw.
        return resizeInfos.OrderBy(info => Math.Abs(screenRatio - info.AspectRatio)).First();
    }

    private void ApplyResize()
    {
        var screenAspectRatio = (float) Screen.width / Screen.height;

        var info = GetNearestResizeInfo(screenAspectRatio);
        if (info.hidden)
        {
            gameObject.SetActive(false);
            return;
        }
        // A zero width or height keeps the current size, so an entry can serve only to choose
        // visibility.
        if (info.width != 0.0f && info.height != 0.0f)
        {
            var rt = GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(info.width, info.height);
        }
    }
}
