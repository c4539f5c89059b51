using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// The gameObject's component T, added first when it has none.
    /// </summary>
    public static T EnsureExists<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        if (!component)
        {
            component = gameObject.AddComponent<T>();
        }
        return component;
    }

    /// <summary>
    /// True when the gameObject's layer is one of the mask's layers.
    /// </summary>
    public static bool IsInLayerMask(this GameObject gameObject, LayerMask layerMask)
    {
        return (layerMask.value & (1 << gameObject.layer)) != 0;
    }
}
