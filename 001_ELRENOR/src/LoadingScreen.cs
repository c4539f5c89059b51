using UnityEngine;

/// Loading Screen script
/// Used to see the game loading and prevent seeing anything while in a scene
public class LoadingScreen : MonoBehaviour
{
    /// <summary>
    /// Group covering the scene while it loads.
    /// </summary>
    [SerializeField] private CanvasGroup group;

    private void Awake()
    {
        if (group != null)
        {
            // Starts fully opaque so nothing behind the cover is visible on the first frame.
            group.alpha = 1f;
        }
    }
}
