using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Serialized material parameters applied by a material parameters timeline clip
/// </summary>
[System.Serializable]
public class TimelineMaterialParametersBehaviour : PlayableBehaviour
{
    /// <summary>
    /// Parameters that this clip blends onto every material that has them.
    /// </summary>
    public ELRENOR.MaterialParameter[] parameters;
}
