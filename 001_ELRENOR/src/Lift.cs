/*
 * Drives the lift door animator. OpenDoors and CloseDoors either set the IsOpening/IsClosing bools
 * or, when the opposite door animation is playing, crossfade straight into the reverse state.
 * ForceOpen always does both.
 */
using ELRENOR;
using UnityEngine;

public class Lift : ELRENORMono
{
    [SerializeField]
    private Animator liftAnimator;

    string isOpening = "IsOpening";
    string isClosing = "IsClosing";

    #region Public methods
    public void OpenDoors()
    {
        SFXSingletonPlayer.StaticPlay(LiftStation.Instance.LiftDoorsOpenSFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
        // If layer 0 is still in DoorClosing, the doors reverse by crossfading straight into
        // DoorOpening; otherwise the bools drive the transition.
        if (liftAnimator.GetCurrentAnimatorStateInfo(0).IsName("DoorClosing"))
        {
            liftAnimator.CrossFade("DoorOpening", LiftStation.Instance.Settings.DoorsAnimCrossfadeSpeed);
        }
        else
        {
            liftAnimator.SetBool(isOpening, true);
            liftAnimator.SetBool(isClosing, false);
        }
    }

    public void ForceOpen()
    {
        SFXSingletonPlayer.StaticPlay(LiftStation.Instance.LiftDoorsOpenSFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
        liftAnimator.SetBool(isOpening, true);
        liftAnimator.SetBool(isClosing, false);
        // Sets the bools and crossfades regardless of the current animator state.
        liftAnimator.CrossFade("DoorOpening", LiftStation.Instance.Settings.DoorsAnimCrossfadeSpeed);
    }

    public void CloseDoors()
    {
        // The close sound plays on every call, whichever branch follows.
        SFXSingletonPlayer.StaticPlay(LiftStation.Instance.LiftDoorsCloseSFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
        if (liftAnimator.GetCurrentAnimatorStateInfo(0).IsName("DoorOpening"))
        {
            liftAnimator.CrossFade("DoorClosing", LiftStation.Instance.Settings.DoorsAnimCrossfadeSpeed);
        }
        else
        {
            liftAnimator.SetBool(isOpening, false);
            liftAnimator.SetBool(isClosing, true);
        }
    }
    #endregion
}
