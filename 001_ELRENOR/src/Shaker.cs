/*
 * Moves the object along its local up axis as a gesture advances, offsetting it by a sine of the
 * gesture's total progress from a fixed resting position.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public class Shaker : MonoBehaviour
{
    [SerializeField] private float shakeAmplitude = 3f;

    private float shakeSpeed;

    private Transform myTransform;
    
    private Vector3 startPosition;

    private void Awake()
    {
        myTransform = transform;
    }

    private void Start()
    {
        // Offsets are always added to this saved position, so they never build up.
        startPosition = myTransform.localPosition;
    }

    private void OnEnable()
    {
        using (var context = GameEventSystem.Context(this))
        {
            var events = (EventHolder) context;
            events.onGestureProgress.AddListener(OnGestureProgress);
        }
    }

    private void OnDisable()
    {
        GameEventSystem.Events.onGestureProgress.RemoveListener(OnGestureProgress);
    }

    private void OnGestureProgress(BaseGesture gesture)
    {
        // This runs only on the first event, because the speed stays positive afterwards. For
        // example, CountToGo 3 gives a speed of 2, and 1 gives 1.
        if (shakeSpeed <= 0)
        {
            if (gesture.CountToGo == 1)
            {
                shakeSpeed = 1;
            }
            else
            {
                shakeSpeed = gesture.CountToGo-1;
            }
        }

        // With speed 2, a progress of 0.25 gives sin(PI/2), which is the full amplitude of 3.
        float offset = shakeAmplitude * Mathf.Sin(gesture.TotalProgress * shakeSpeed * Mathf.PI);
        myTransform.localPosition = startPosition + myTransform.up * offset;
    }
}
