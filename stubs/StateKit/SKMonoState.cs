// Stand-in for Prime31 StateKit's state (Prime31.StateKit.SKMonoState) as the game's states use it: the machine
// and context it runs for, the parameter it was entered with, begin/update/end, and coroutines run on the
// context that stop when the state ends. Compiled with the game's assembly (see SKStateMachine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR.Core;
using UnityEngine;

namespace Prime31.StateKit
{
    public abstract class SKMonoState<T> : BaseState where T : MonoBehaviour
    {
        protected SKStateMachine<T> _machine;
        protected T _context;
        protected internal BaseParam baseParam;
        private readonly List<Coroutine> _coroutines = new List<Coroutine>();

        internal void setMachineAndContext(SKStateMachine<T> machine, T context)
        {
            _machine = machine;
            _context = context;
        }

        // the type the machine knows this state by: a param naming it enters this state
        public virtual Type GetStateType()
        {
            return GetType();
        }

        // whether a queued param may replace this state before it finishes
        public virtual bool IsInteruptible()
        {
            return false;
        }

        protected virtual bool ShouldUpdate()
        {
            return true;
        }

        internal bool shouldUpdate()
        {
            return ShouldUpdate();
        }

        public virtual void begin()
        {
        }

        public virtual void update(float deltaTime)
        {
        }

        public virtual void end()
        {
        }

        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = _context.StartCoroutine(routine);
            _coroutines.Add(coroutine);
            return coroutine;
        }

        internal void stopCoroutines()
        {
            foreach (var coroutine in _coroutines)
                if (coroutine != null && _context)
                    _context.StopCoroutine(coroutine);
            _coroutines.Clear();
        }
    }
}
