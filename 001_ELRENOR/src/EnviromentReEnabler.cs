/*
 * At each shift start the object switches itself off and back on a tenth of a second later, so
 * Unity reruns OnDisable and OnEnable on it and its children.
 */
using ELRENOR;
using UnityEngine;

public class EnviromentReEnabler : MonoBehaviour {

    private void OnEnable()
    {
        using (GameEventSystem.Context(this)) {
            var events = GameEventSystem.Events;
            events.startOfShift.AddListener(OnStart);
        }
    }

    private void OnDisable()
    {
        using (GameEventSystem.Context(this)) {
            var events = GameEventSystem.Events;
            events.startOfShift.RemoveListener(OnStart);
        }
    }

    void OnStart(LevelComposition composition) {
        gameObject.SetActive(false);
        // Invoke finds the method by its name string, so this string must match the Reenable
        // method exactly.
        Invoke("Reenable", 0.1f);
    }

    void Reenable() {
        gameObject.SetActive(true);
    }
}
