/*
 * Floor keypad for the lift station. OpenKeypad shows it and arms an auto-close timer.
 * OnFloorClick checks the pressed button against the waiting lift occupant's floor request, then
 * either blinks red or selects that occupant. CloseKeypad hides it unless a customer is still
 * waiting, which only a forced close overrides; forced closes come from the timer and from clicks
 * on other game buttons. Crossfade speed, blink count and delays come from
 * LiftStation.Instance.Settings.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class Keypad : ELRENORMono
{
    [SerializeField]
    Animator keypadAnimator;

    [SerializeField]
    Image bg;

    [SerializeField]
    GameObject blocker;

    Coroutine closeKeypadRoutine;
    Coroutine blinkRoutine;

    public int SelectedFloor = 1;
    /// <summary>
    /// Maps the button index to the value stored in SelectedFloor; for example, index 3 gives 0 and
    /// index 4 gives 3.
    /// </summary>
    readonly int[] floors = new int[] { 1, 1, 2, 0, 3 };

    bool isClosed = true;
    float keypadCloseOnClickDelay = 0.5f;

    void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.OnAnyGamebuttonClick.AddListener(OnAnyGamebuttonClick);
        }
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
    #region Public methods
    public void OnFloorClick(int value)
    {
        Customer occupant = LiftStation.Instance.LiftWaitingStation.occupant;
        if (occupant == null)
        {
            return;
        }

        int floorRequest = occupant.Parameters.FloorRequest;

        SFXSingletonPlayer.StaticPlay(LiftStation.Instance.LiftNumberClickSFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
        // SelectedFloor changes before the check, so a wrong press still updates it. The check
        // below compares the raw index, not the mapped floor.
        SelectedFloor = floors[value]; // floor index

        if (floorRequest != value)
        {
            ErrorBlink();
            return;
        }

        // The delayed close is not forced, so the keypad stays open if the occupant is still in
        // the waiting station by then.
        CustomInvoke.Invoke(this, () => CloseKeypad(), keypadCloseOnClickDelay);

        // When the lift is blocked, a correct press only schedules the close.
        if (!LiftStation.Instance.isBlocked)
        {
            LiftStation.Instance.LiftWaitingStation.occupant.OnSelected();
            GameEventSystem.Events.stationClicked.Invoke(LiftStation.Instance);
            Hero.Instance.IncreaseServiceChainCombo();
        }
    }

    public void OpenKeypad()
    {
        blocker.SetActive(true);
        keypadAnimator.CrossFade("KeypadOpen", LiftStation.Instance.Settings.KeypadAnimCrossfadeSpeed);

        isClosed = false;
        LiftStation.Instance.HideHint = true;
        
        // The handle is kept so CloseKeypad can cancel the auto-close.
        closeKeypadRoutine = CustomInvoke.Invoke(this, TimerClose, LiftStation.Instance.Settings.KeypadAutoCloseDelay);
    }

    public void CloseKeypad(bool isForced = false)
    {
        // The blocker is turned off even when the keypad stays open below.
        blocker.SetActive(false);
        // Without force, a waiting occupant keeps the keypad open; an already closed keypad is
        // left alone either way.
        if ((LiftStation.Instance.LiftWaitingStation.occupant != null && !isForced) || isClosed)
        {
            return;
        }

        keypadAnimator.CrossFade("KeypadClose", LiftStation.Instance.Settings.KeypadAnimCrossfadeSpeed);
        LiftStation.Instance.HideHint = false;

        isClosed = true;

        if (closeKeypadRoutine != null)
        {
            StopCoroutine(closeKeypadRoutine);
        }
    }

    public void ErrorBlink()
    {
        // A running blink is stopped first, so only one coroutine writes the background colour.
        if (blinkRoutine != null)
        {
            StopCoroutine(blinkRoutine);
        }

        blinkRoutine = StartCoroutine(BlinkCoroutine(
            Color.white,
            Color.red,
            LiftStation.Instance.Settings.KeypadErrorBlinkCount,
            LiftStation.Instance.Settings.KeypadErrorBlinkDuration,
            ChangeColor)
        );
    }
    #endregion

    #region Protected, Private methods
    protected IEnumerator BlinkCoroutine(Color from, Color to, int nbBlinks, float blinkDuration, System.Action<Color> BlinkFunction)
    {
        float startTime;
        float currentDuration;

        // Each blink ramps from→to and back, each half taking blinkDuration / 2; for example, 3
        // blinks of 0.4 run six 0.2 ramps, 1.2 in all.
        for (var i = nbBlinks; i > 0; i--)
        {
            startTime = Time.time;
            currentDuration = 0f;

            while (currentDuration < (blinkDuration / 2f))
            {
                // do the core action while we are in time
                BlinkFunction(Color.Lerp(from, to, currentDuration / (blinkDuration / 2f)));
                yield return null; // go to next frame
                currentDuration = Time.time - startTime;
            }

            startTime = Time.time;
            currentDuration = 0f;

            while (currentDuration < (blinkDuration / 2f))
            {
                // do the core action while we are in time
                BlinkFunction(Color.Lerp(to, from, currentDuration / (blinkDuration / 2f)));
                yield return null; // go to next frame 
                currentDuration = Time.time - startTime;
            }
        }

        yield break;
    }

    void ChangeColor(Color color)
    {
        bg.color = color;
    }

    void OnAnyGamebuttonClick(GameButton button)
    {
        // Any other game button click force-closes the keypad, even with an occupant waiting.
        if (button != this)
        {
            CloseKeypad(true);
        }
    }

    void TimerClose()
    {
        CloseKeypad(true);
    }
    #endregion
}
