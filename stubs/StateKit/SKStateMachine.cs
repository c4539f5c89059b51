// Stand-in for Prime31 StateKit's state machine (Prime31.StateKit.SKStateMachine) as the game calls it: states are
// kept by the type they answer for (GetStateType); changing state ends the current one and begins the next, a
// BaseParam naming its state type and becoming that state's baseParam. The game's states derive from its own
// ELRENOR.Core.BaseState, so this folder is compiled with the game's assembly, not with Stubs.
using System;
using System.Collections.Generic;
using ELRENOR.Core;
using UnityEngine;

namespace Prime31.StateKit
{
    public class SKStateMachine<T> where T : MonoBehaviour
    {
        protected T _context;
        private readonly Dictionary<Type, SKMonoState<T>> _states = new Dictionary<Type, SKMonoState<T>>();

        public SKMonoState<T> currentState { get; private set; }

        public SKStateMachine(T context, SKMonoState<T> initialState = null)
        {
            _context = context;
            if (initialState != null)
            {
                addState(initialState);
                currentState = initialState;
                initialState.begin();
            }
        }

        public void addState(SKMonoState<T> state)
        {
            state.setMachineAndContext(this, _context);
            _states[state.GetStateType()] = state;
        }

        public bool HasState<R>() where R : SKMonoState<T>
        {
            return _states.ContainsKey(typeof(R));
        }

        public void update(float deltaTime)
        {
            if (currentState != null && currentState.shouldUpdate())
                currentState.update(deltaTime);
        }

        public void changeState<R>() where R : SKMonoState<T>
        {
            enter(findState(typeof(R)), null);
        }

        public void changeState(BaseParam param)
        {
            enter(findState(param.stateType), param);
        }

        private SKMonoState<T> findState(Type stateType)
        {
            SKMonoState<T> state;
            if (!_states.TryGetValue(stateType, out state))
                throw new Exception(GetType() + ": no state " + stateType + " was added");
            return state;
        }

        // the current state ends (its coroutines with it) even when it is begun again
        private void enter(SKMonoState<T> next, BaseParam param)
        {
            if (currentState != null)
            {
                currentState.end();
                currentState.stopCoroutines();
            }
            if (param != null)
                next.baseParam = param;
            currentState = next;
            next.begin();
        }
    }
}
