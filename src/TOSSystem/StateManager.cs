/*
 * Holds one registered instance per state type and runs the current state's OnUpdate every frame.
 * GoToState looks the state up by exact type and stores the context on it. It then either
 * re-enters the current state or exits the old one before entering the new.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TOSSystem
{
    // 每种状态一个实例；当前状态每帧 OnUpdate
    public class StateManager : MonoBehaviour
    {
        private readonly Dictionary<Type, BaseState> m_States = new Dictionary<Type, BaseState>();
        private BaseState m_CurrentState;

        public void AddState(BaseState state)
        {
            state.manager = this;
            // Keyed by runtime type, so a second state of the same type replaces the first, and
            // GoToState<T> must name that exact type, not a base class.
            m_States[state.GetType()] = state;
        }

        public bool IsInState<T>() where T : BaseState
        {
            return m_CurrentState is T;
        }

        public void GoToState<T>(object context = null) where T : BaseState
        {
            BaseState next;
            if (!m_States.TryGetValue(typeof(T), out next))
            {
                Debug.LogError("State not added: " + typeof(T).Name);
                return;
            }

            // Set before OnReEnter or OnEnter so both can read it; re-entering overwrites the
            // earlier context.
            next.context = context;
            if (next == m_CurrentState)
            {
                next.OnReEnter();
                return;
            }

            BaseState prev = m_CurrentState;
            if (prev != null)
            {
                prev.OnExit(next);
            }
            // Switched after OnExit and before OnEnter, so IsInState reports the old state during
            // OnExit and the new one during OnEnter.
            m_CurrentState = next;
            next.OnEnter(prev);
        }

        void Update()
        {
            if (m_CurrentState != null)
            {
                m_CurrentState.OnUpdate();
            }
        }
    }
}
