/*
 * Base for components that drive a Character. It finds the Character on the same GameObject,
 * installs its Tick as the Character's per-frame callback on enable, and clears it on disable. A
 * subclass owns the state machine and the queue of state parameters, and must create both before
 * anything enqueues, ticks or queries state. Speed, the current station and look-at targets are
 * kept here. A gizmo hook gathers animator clip weights when a cheat toggle is on.
 */
using System.Collections.Generic;
using Prime31.StateKit;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;
using ELRENOR;
using ELRENOR.Core;
using System;
using System.Diagnostics;

/// <summary>
/// Behaviours controlling a character MUST inherit CharacterBehaviour.
/// They act as the "brain" controling "body" (Character component)
/// </summary>
public abstract class CharacterBehaviour : ELRENORMono
{
    private Character _character;
    private Station _currentStation;

    /// <summary>
    /// Must be non-null before Tick, AddState or GetCurrentStateType run. OnDisable ends its
    /// current state and drops it.
    /// </summary>
    protected SKStateMachine<CharacterBehaviour> _machine;
    /// <summary>
    /// Not created here: the enqueue, count and clear methods all require a subclass to have
    /// assigned it first.
    /// </summary>
    protected Queue<BaseParam> _stateQueue;

    public Character Character
    {
        get
        {
            // Unity's bool test also treats a destroyed component as missing, so the lookup
            // repeats until a live Character is found. If none exists, the error is logged on
            // every access and null is returned.
            if (!_character)
            {
                _character = GetComponent<Character>();
                if (_character == null)
                {
                    UnityEngine.Debug.LogError(gameObject.name + " inherits CharacterBehaviour but has not Character component");
                }
            }

            return _character;
        }
    }

    [SerializeField] private float speed = 4.0f;
    public virtual float Speed
    {
        get { return speed; }
        set { speed = value; }
    }

    protected abstract void Tick();

    public abstract void OnActionFinished();

    public Station currentStation
    {
        get { return _currentStation; }
        set { _currentStation = value; }
    }

    protected virtual void OnEnable()
    {
        EnableTick();
    }

    protected void EnableTick()
    {
        // This is a plain assignment rather than +=, so it replaces any other tick callback the
        // Character held.
        Character.onTick = Tick;
    }

    protected virtual void OnDisable()
    {
        // LevelScheduler appereance in scene start hack
        if (InGameCinematicSceneLoader.Instance.Pause == true)
            return;

        // Ending the current state lets it clean up before the machine is discarded. A subclass
        // OnEnable builds a fresh one.
        if (_machine != null)
        {
            if (_machine.currentState != null)
            {
                _machine.currentState.end();
            }
            _machine = null;
        }

        Character.onTick = null;
    }

    public void EnqueueStateParams(params BaseParam[] baseParams)
    {
        for (int i = 0; i < baseParams.Length; ++i)
        {
            _stateQueue.Enqueue(baseParams[i]);
        }
    }
    public void EnqueueStateParam(BaseParam param)
    {
        _stateQueue.Enqueue(param);
    }

    public int StateQueueCount()
    {
        return _stateQueue.Count;
    }


    public void ClearStateQueue()
    {
        _stateQueue.Clear();
    }


    protected virtual void EnqueueCharacterDestination(ICharacterDestination characterDestination)
    {
        MoveToParam p = new MoveToParam(characterDestination);
        EnqueueStateParam(p);
    }

    public void SetLookAt(Vector3 position, bool instantLookAt = false)
    {
        // With the instant flag, y is replaced by the character's own height so LookAt only turns
        // around the vertical axis. Because position is a copy, lookAtTarget also receives that
        // flattened value. Without the flag, only lookAtTarget changes and it keeps the original
        // y.
        if (instantLookAt)
        {
            position.y = Character.characterTransform.position.y;
            Character.characterTransform.LookAt(position);
        }

        Character.lookAtTarget = position;
    }

    public void SetLookAtCamera()
    {
        // Targets a fixed world point 100 units along negative z, and does not turn instantly.
        SetLookAt(new Vector3(0f, 0f, -100f));
    }


    #region Cinematic
    /// <summary>
    /// Empty here. A speed of -1 is the default that CinematicCharacter treats as no override,
    /// because it checks for speed &gt; 0.
    /// </summary>
    public virtual void CinematicMoveTo(Vector3 position, float _speed = -1.0f) { }
    #endregion


    public static class ShowDebug
    {
        public static bool showDebug = false;

        [Conditional("DEBUG")]
        public static void Update(CharacterBehaviour c)
        {
            string s = c.name + " in state "+ (c._machine.currentState == null ? "NULL" : c._machine.currentState.ToString());
            s += "\n"+c._stateQueue.Count + " states in queue";
            foreach (var bp in c._stateQueue)
            {
                s += "\n" +bp.ToString();
            }
            s += "\nAnim coroutine :" + ((c.Character.cineAnimationCoroutine != null) ? "yes" : "no");
            s += "\nLoop coroutine :" + ((c.Character.cineAnimationLoopOnLastCoroutine != null) ? "yes" : "no");

            if (c.Character.cineSimpleAnimation != null)
            {
                s += "\nAnim weight:" + c.Character.cineAnimationOutput.GetWeight();
            }

        }
    }

    #region Debug
    public System.Type GetCurrentStateType()
    {
        // Requires an active state, since currentState is dereferenced directly.
        return _machine.currentState.GetStateType();
    }

    [ELRENOR.CheatFunction(ELRENOR.CheatCategory.InGame, true)]
    public static void ToggleShowAnimStates()
    {
        // Flips the editor-persisted flag that OnDrawGizmos checks before collecting clip info.
        showAnimStates = !showAnimStates;
    }

    [EditorPrefs] static bool showAnimStates = false;
    private static string ClipDebug(AnimationClip clip)
    {
        if (!clip)
            return "<none>";
        return clip.name;
    }

    #region DEBUGGING
    private bool ShowAnimStates
    {
        get { return showAnimStates; }
    }

    protected virtual void OnDrawGizmos()
    {
        if (!ShowAnimStates)
            return;

        string s = string.Empty;

        var anim = Character.GetAnimator();
        // Without an Animator there is nothing to report, so the SimpleAnimation section is
        // skipped as well.
        if (anim)
        {
            var clips = anim.GetCurrentAnimatorClipInfo(0);
            s += "Animator\n";
            for (int i = 0; i < clips.Length; i++)
            {
                var w = clips[i].weight;
                s += ("Current clip " + ClipDebug(clips[i].clip) + " " + w.ToString("0.00")).InColor(w  > 0?Color.green : Color.grey);
                s += "\n";
            }
        }
        else
            return;

        var sim = anim.GetComponent<SimpleAnimation>();
        if (sim && sim.clip)
        {
            s += "Simple  : " + sim.enabled;
            s += "\nclip : ";
            s += ClipDebug(sim.clip);
            s += "\n";

            var states = sim.GetStates();
            if (states != null)
                foreach (var state in states)
                {
                    if (state == null)
                        continue;
                    var w = state.weight;
                    s += (" Simple State" + ClipDebug(state.clip) + " " + w.ToString("0.00")).InColor( w >0 ?Color.green: Color.gray);
                    s += "\n";
                }
        }

        if (!string.IsNullOrEmpty(s))
        {
        }
    }
    #endregion
    #endregion

    public void AddState<T>() where T : CharacterState, new()
    {
        // Only one state per type is added; a second call for the same type is ignored.
        if (_machine.HasState<T>())
            return;
        _machine.addState(new T());
    }

}
