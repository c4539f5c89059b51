using UnityEngine;

public class CircleHandle : MonoBehaviour
{
    /// <summary>
    /// Keeps contents on this object's position with zero rotation, so they follow without turning.
    /// </summary>
    [SerializeField] private Transform contents;
    // Update is called once per frame
    void Update()
    {
        contents.position = transform.position;
        contents.eulerAngles = Vector3.zero;
    }
}
