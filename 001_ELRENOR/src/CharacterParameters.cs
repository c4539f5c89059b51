/*
 * Designer-editable asset holding per-character tuning for mouth movement, facial expression
 * blending and eye blinking.
 */
using UnityEngine;
using ELRENOR.Core;
using ELRENOR;

public class CharacterParameters : ScriptableObject
{
    #region Mouth Movement Parameters
    [Header("Mouth Movement Parameters")]
    [SerializeField] public AnimationCurve mouthOpenAnimationCurve;

    #region Facial Expression
    [Header("Facial Expression")]
    [SerializeField] public int facialExpressionBlendDuration = 100;
    #endregion

    #region Eyes Blink Parameters
    [Header("Eyes Blink Parameters")]
    /// <summary>
    /// Frequency is the time between consecutive blinks.
    /// </summary>
    [Space(6)]
    [Tooltip("in miliseconds.")]
    [MinMaxRange(0, 20000)]
    [SerializeField] public MinMaxRangeInt eyeBlinkFrequency = new MinMaxRangeInt { rangeStart = 2000, rangeEnd = 5000 };

    [Tooltip("in miliseconds.")]
    [MinMaxRange(1, 2000)]
    [SerializeField] public MinMaxRangeInt eyeBlinkDuration = new MinMaxRangeInt { rangeStart = 80, rangeEnd = 200 };

    /// <summary>
    /// With the default 0.3, a 100 ms blink spends 30 ms closing and 70 ms reopening. The 0.1 to
    /// 0.9 range keeps both phases non-zero.
    /// </summary>
    [Tooltip("X percent of a blink will be dedicated to closing the eyes, the rest will be dedicated to re-openning them.")]
    [Range(0.1f, 0.9f)]
    [SerializeField] public float eyeClosingPercentage = 0.3f;
    #endregion

    /// <summary>
    /// This field sits inside the Mouth Movement region, which encloses every field of this asset.
    /// </summary>
    [SerializeField] public float mouthMouvementSpeed = 3.0f;
    #endregion
}
