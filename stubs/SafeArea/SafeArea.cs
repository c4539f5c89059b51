// Stand-in for Crystal Pug's Safe Area Helper (Crystal.SafeArea): there is no notch or rounded screen here, so the
// safe area is the whole screen and the component leaves its RectTransform as it is; popups only parent to it.
using UnityEngine;

namespace Crystal
{
    public class SafeArea : MonoBehaviour
    {
    }
}
