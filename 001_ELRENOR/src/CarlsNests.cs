using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

/// <summary>
/// The places where Carl, the mouse, can pop up in the level.
/// </summary>
public class CarlsNests : Singleton<CarlsNests>
{
    [Serializable]
    public class CarlsNestInfo
    {
        public Transform Point;
        [Tooltip("Horizontal pivot of the feedback text shown when Carl is found here.")]
        [Range(0f, 1f)]
        public float TextFeedbackXPivot = 0.5f;
    }

    [SerializeField]
    private List<CarlsNestInfo> nests = new List<CarlsNestInfo>();

    /// <summary>
    /// A nest drawn at random.
    /// </summary>
    public CarlsNestInfo GetNest()
    {
        return nests[UnityEngine.Random.Range(0, nests.Count)];
    }
}
