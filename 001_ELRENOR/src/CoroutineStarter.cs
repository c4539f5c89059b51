using UnityEngine;

/// <summary>
/// Empty behaviour that code outside any MonoBehaviour adds to a GameObject of its own to run its
/// coroutines on.
/// </summary>
public class CoroutineStarter : MonoBehaviour
{
}
