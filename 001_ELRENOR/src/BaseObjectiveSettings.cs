using UnityEngine;

/// <summary>
/// Per-level setup of an objective, held by the level's balancing. It can replace the objective's
/// description sprite, and tells how many steps complete the objective.
/// </summary>
public abstract class BaseObjectiveSettings : ScriptableObject
{
    [SerializeField]
    private Sprite descriptionSprite;

    public Sprite DescriptionSprite
    {
        get { return descriptionSprite; }
    }

    public abstract int GetObjectiveSteps();
}
