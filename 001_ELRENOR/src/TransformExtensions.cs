using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// Destroys every child of the transform (at the end of the frame, like Object.Destroy).
    /// </summary>
    public static void DestroyAllChildren(this Transform transform)
    {
        for (int i = transform.childCount; --i >= 0;)
        {
            Object.Destroy(transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// The first descendant with that name, children before grandchildren of the same child
    /// (depth first); null when there is none.
    /// </summary>
    public static Transform FindRecursive(this Transform transform, string name)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = child.FindRecursive(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// The names from the root down to this transform, joined by '/': "Root/Parent/Child". With
    /// withSceneName the scene's name comes first: "Scene:Root/Parent/Child".
    /// </summary>
    public static string HierarchyPath(this Transform transform, bool withSceneName = false)
    {
        string path = transform.name;
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            path = parent.name + "/" + path;
        }
        if (withSceneName)
        {
            path = transform.gameObject.scene.name + ":" + path;
        }
        return path;
    }

    public static void SetChildrenActive(this Transform transform, bool active)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Back to the parent's origin: local position zero, no local rotation, local scale one.
    /// </summary>
    public static void Reset(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }
}
