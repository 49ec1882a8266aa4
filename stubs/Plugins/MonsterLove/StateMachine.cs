// Stands in for the MonsterLove state machine (MonsterLove.StateMachine): a StateMachineBehaviour binds the methods
// <State>_Enter, <State>_Exit and <State>_Update of its class (any visibility, void, no parameters) by name for the
// states of the enum given to Initialize<T>; ChangeState runs the old state's Exit, then the new state's Enter (a change
// to the current state is ignored, a change made inside Enter ends in that inner state); the StateMachineEngine
// component on the same object calls the current state's _Update every frame. Leaves out coroutine Enter/Exit,
// transitions with options and the vendor's events.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    [RequireComponent(typeof(StateMachineEngine))]
    public class StateMachineBehaviour : MonoBehaviour
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly Dictionary<Enum, Action[]> _stateMethods = new Dictionary<Enum, Action[]>();
        private Type _stateType;
        private Enum _currentState;

        protected void Initialize<T>() where T : struct
        {
            _stateType = typeof(T);
            _stateMethods.Clear();
            foreach (Enum state in Enum.GetValues(_stateType))
            {
                _stateMethods[state] = new[] { Bind(state + "_Enter"), Bind(state + "_Exit"), Bind(state + "_Update") };
            }
            if (GetComponent<StateMachineEngine>() == null)
            {
                gameObject.AddComponent<StateMachineEngine>();
            }
        }

        protected void ChangeState(Enum newState)
        {
            if (_stateType == null || newState.GetType() != _stateType)
            {
                Debug.LogError(GetType().Name + ": ChangeState(" + newState + ") before Initialize of its state type");
                return;
            }
            if (newState.Equals(_currentState))
            {
                return;
            }
            if (_currentState != null)
            {
                Run(_currentState, 1);
            }
            _currentState = newState;
            Run(newState, 0);
        }

        /// <summary>
        /// The current state; before the first change, the enum's default value (null before Initialize).
        /// </summary>
        public Enum GetState()
        {
            return _currentState ?? (_stateType == null ? null : (Enum)Activator.CreateInstance(_stateType));
        }

        internal void UpdateState()
        {
            if (_currentState != null && enabled)
            {
                Run(_currentState, 2);
            }
        }

        private void Run(Enum state, int methodIndex)
        {
            Action method = _stateMethods[state][methodIndex];
            if (method != null)
            {
                method();
            }
        }

        private Action Bind(string methodName)
        {
            for (Type type = GetType(); type != null && type != typeof(StateMachineBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(methodName, Flags, null, Type.EmptyTypes, null);
                if (method != null && method.ReturnType == typeof(void))
                {
                    return (Action)Delegate.CreateDelegate(typeof(Action), this, method);
                }
            }
            return null;
        }
    }

    public class StateMachineEngine : MonoBehaviour
    {
        private void Update()
        {
            foreach (StateMachineBehaviour machine in GetComponents<StateMachineBehaviour>())
            {
                machine.UpdateState();
            }
        }
    }
}
