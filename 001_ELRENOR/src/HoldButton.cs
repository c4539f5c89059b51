/*
 * A press-and-hold button. After Init, Update adds frame time while the pointer is down and
 * reports progress through the press callback. Once the timer passes the hold time, it fires the
 * click event and a sound and calls the finish callback once. The pointer handlers toggle pressing
 * and the ring indicator.
 */
using ELRENOR;
using System;
using UnityEngine;

public class HoldButton : MonoBehaviour
{
    [SerializeField] GameObject cursorGameObject;
    [SerializeField] GameObject ringGameObject;

    float pressTime;
    bool finished;

    Action finishAction;
    Action<HoldButton> pressAction;

    float timer;
    bool pressed = false;
    
    public void Init(float playerPressTime, Action finish, Action<HoldButton> onPressUpdateAction)
    {
        this.pressAction = onPressUpdateAction;
        this.finishAction = finish;
        this.pressTime = playerPressTime;
        this.cursorGameObject.SetActive(true);
    }

    public float GetPressProgress()
    {
        // For example, 0.6 s held of a 1.2 s hold time gives 0.5.
        return timer / pressTime;
    }

    void Update()
    {
        // A button waits for its Init, its turn, before it fills.
        if (finished || finishAction == null)
        {
            return;
        }

        // This check runs before the increment, so completion comes one frame after the timer
        // passes pressTime; progress slightly above 1 can be reported first.
        if (timer > pressTime)
        {
            Finished();
        }

        if (pressed)
        {
            timer += Time.deltaTime;
            pressAction?.Invoke(this);
        }
    }

    public void OnPointerDown()
    {
        this.pressed = true;
        this.ringGameObject.SetActive(false);
    }

    public void OnPointerUp()
    {
        this.pressed = false;
        this.ringGameObject.SetActive(true);
    }

    void Finished()
    {
        ELRENOR.GameEventSystem.Events.miniGameButtonClick.Invoke(this.transform.position);
        cursorGameObject.SetActive(false);
        finished = true;
        SFXSingletonPlayer.StaticPlay(GameParameters.Instance.miniGameCorrectSFX, GameParameters.Instance.miniGameAMG);
        // The finish callback runs before the references are cleared; in the fill window it starts
        // the next button.
        finishAction();
        finishAction = null;
        pressAction = null;
    }
}
