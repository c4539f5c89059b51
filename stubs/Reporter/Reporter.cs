// Stand-in for the Unity Log Viewer's in-game console (Reporter): shows nothing; the game only looks it up and
// instantiates its prefab.
using UnityEngine;

public class Reporter : MonoBehaviour
{
}
