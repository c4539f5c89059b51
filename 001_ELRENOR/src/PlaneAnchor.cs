/*
 * On enable, waits until the end of the frame, then uses the PlaneProj singleton to give the
 * object the depth of its anchor's projected screen point while keeping its own x and y. The
 * sprite's sorting order is then taken from that depth.
 */
using System.Collections;
using UnityEngine;

/// Description : Position an object on the plane.

[RequireComponent(typeof(SpriteRenderer))]
public class PlaneAnchor : MonoBehaviour {

    [SerializeField, AnchorRef(iconName = "Anchor", constrainOnX = true, hideForward = true, maxCount = 1)]
    public AnchorReference OffsetAnchor;

    [HideInInspector, SerializeField]
    public SpriteRenderer _spriteRenderer;

    #region MonoBehaviour

    private void OnEnable()
    {
        StartCoroutine(InitNextUpdate());
    }

   private IEnumerator InitNextUpdate() {
        // If no PlaneProj exists at that point, an error is logged and the object is not moved.
        yield return new WaitForEndOfFrame();
        var planeProj = PlaneProj.Instance;
        if (!planeProj) {
            Debug.LogError("No plane proj");
            yield break;
        }
        Apply(planeProj);
    }

    #endregion

    public void Apply(PlaneProj planeProj)
    {
        Vector3 screenPosition = planeProj.ScreenToWorld(OffsetAnchor.ScreenPosition);
        var position = new Vector3(transform.position.x, transform.position.y, screenPosition.z);

        if(SpriteRenderer) {
            SpriteRenderer.sortingOrder = planeProj.GetSortingOrder(position.z);
        }
        transform.position = position;
    }

    public SpriteRenderer SpriteRenderer {
        get {
            // The renderer is looked up once and cached; if none is found an error is logged and
            // null is returned, so Apply skips the sorting order.
            if (!_spriteRenderer) {
                _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
                if (!_spriteRenderer) {
                    Debug.LogError("No SpriteRendere found on " + name);
                }
            }
            return _spriteRenderer;

        }

    }
}
