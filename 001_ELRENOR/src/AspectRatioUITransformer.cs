/*
 * At Start, picks the entry whose aspect ratio is nearest the screen's. When that entry is
 * applyable, it overwrites this transform's local position, rotation and scale with the entry's
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AspectRatioUITransformer : MonoBehaviour
{
    [SerializeField] private List<AspectRatioTransformInfo> resizeInfos;

    [Serializable]
    public class AspectRatioTransformInfo
    {
        [SerializeField] private int screenWidth;
        [SerializeField] private int screenHeight;

        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale;
        public bool applyable = true;

        public float AspectRatio => (float) screenWidth / screenHeight;
    }

    void Start()
    {
        ApplyResize();
    }

    private AspectRatioTransformInfo GetNearestResizeInfo(float screenRatio)
    {
        // The closest ratio wins, and ties go to the earlier entry since OrderBy is stable. First
        // throws if the list is empty.
        return resizeInfos.OrderBy(info => Mathf.Abs(screenRatio - info.AspectRatio)).First();
    }

    private void ApplyResize()
    {
        var screenAspectRatio = (float) Screen.width / Screen.height;

        var info = GetNearestResizeInfo(screenAspectRatio);
        if (info.applyable)
        {
            // All three values are written together, so an applyable entry must fill in each of
            // them.
            transform.localPosition = info.localPosition;
            transform.localRotation = info.localRotation;
            transform.localScale = info.localScale;
        }
    }
}
