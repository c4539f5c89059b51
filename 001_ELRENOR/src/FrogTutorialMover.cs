/*
 * Moves froggy to the photo when enabled and back when disabled. If the cinematic is skipped in
 * between, froggy is reset instead and the move back is suppressed.
 */
using ELRENOR;
using UnityEngine;

public class FrogTutorialMover : MonoBehaviour
{
    [SerializeField] private FroggyOffice froggy;
    private bool resetTrigger;
    private void OnEnable()
    {
        froggy.TutorMoveToPhoto();
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.cinematicSkipped.AddListener(MoveStupidShitBack);
        }
    }

    private void MoveStupidShitBack()
    {
        // This stays set for the component's life, so later disables skip TutorMoveBack too.
        resetTrigger = true;
        froggy.TutorReset(); 
    }
    
    private void OnDisable()
    {
        if (!resetTrigger)
        {
            froggy.TutorMoveBack();    
        }
    }
}
