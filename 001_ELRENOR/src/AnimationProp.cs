/*
 * A spawned prop that a character can carry. Drop detaches it while keeping its world position,
 * clears its carrier, resets it to a fixed 180-degree yaw and a scale of 1.1, then moves it by the
 * given shift.
 */
using UnityEngine;

public class AnimationProp : MonoBehaviour
{
    public GameObject prefab;
    public Character carrier;

    public bool locked;
    
    public string id;

    public AnimationProp(){}
    
    public void Drop(Vector3 shift)
    {
        if (this.transform != null)
            this.transform.SetParent(null, true);
        carrier = null;
        transform.eulerAngles = new Vector3(0, 180, 0);
        transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        this.transform.position += shift;
    }
}
