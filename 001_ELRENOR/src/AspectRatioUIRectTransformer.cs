/*
 * At Start, matches the screen aspect ratio to the closest configured entry. If that entry is
 * applyable, it sets this RectTransform's anchored position and size from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AspectRatioUIRectTransformer : MonoBehaviour
{
    [SerializeField] private List<AspectRatioTransformInfo> resizeInfos;

    [Serializable]
    public class AspectRatioTransformInfo
    {
        [SerializeField] private int screenWidth;
        [SerializeField] private int screenHeight;

        public Vector3 anchoredPosition;  
        public Vector2 size;
        public bool applyable = true;

        public float AspectRatio => (float) screenWidth / screenHeight;
    }
    

    void Start()
    {
        ApplyResize();
    }

    private AspectRatioTransformInfo GetNearestResizeInfo(float screenRatio)
    {
        // OrderBy is stable, so on a tie the earlier entry wins, and an empty list makes First
        // throw. A 1920×1080 screen (ratio 1.78) picks a 16:9 entry over a 4:3 one.
        return resizeInfos.OrderBy(info => Mathf.Abs(screenRatio - info.AspectRatio)).First();
    }

    private void ApplyResize()
    {
        var screenAspectRatio = (float) Screen.width / Screen.height;

        var info = GetNearestResizeInfo(screenAspectRatio);
        if (info.applyable)
        {                                                                
            var rt = GetComponent<RectTransform>();
            // The stored Vector3 converts to a Vector2, so its z is ignored.
            rt.anchoredPosition = info.anchoredPosition;
            rt.sizeDelta = info.size;
        }
    }
}
