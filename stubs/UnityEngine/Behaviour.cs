// Stand-in for UnityEngine.Behaviour and MonoBehaviour: components that can be enabled and receive
// the engine's messages (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable,
// OnDestroy, OnApplicationPause, OnApplicationQuit) from the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool m_enabled = true;
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_isEnabledNow;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                    return;
                m_enabled = value;
                OnActiveChanged();
            }
        }

        internal override void ResetClone()
        {
            m_awoken = false;
            m_started = false;
            m_isEnabledNow = false;
        }

        internal void OnAdded()
        {
            PlayerLoop.Register(this);
            OnActiveChanged();
        }

        internal void OnActiveChanged()
        {
            if (m_destroyed || !gameObject.activeInHierarchy)
            {
                if (m_isEnabledNow)
                {
                    m_isEnabledNow = false;
                    SendMessageNow("OnDisable");
                }
                return;
            }
            if (!m_awoken)
            {
                m_awoken = true;
                SendMessageNow("Awake");
                if (m_destroyed)
                    return;
            }
            bool now = m_enabled;
            if (now != m_isEnabledNow)
            {
                m_isEnabledNow = now;
                SendMessageNow(now ? "OnEnable" : "OnDisable");
            }
        }

        internal bool SendMessageNow(string message, params object[] args)
        {
            MethodInfo m = PlayerLoop.FindMessage(GetType(), message);
            if (m == null)
                return false;
            try
            {
                object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : args);
                IEnumerator routine = r as IEnumerator;
                MonoBehaviour mb = this as MonoBehaviour;
                if (routine != null && mb != null)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal override void DestroyNow()
        {
            if (m_destroyed)
                return;
            if (m_isEnabledNow)
            {
                m_isEnabledNow = false;
                SendMessageNow("OnDisable");
            }
            if (m_awoken)
                SendMessageNow("OnDestroy");
            base.DestroyNow();
            PlayerLoop.Unregister(this);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> m_coroutines = new List<Coroutine>();

        /// <summary>
        /// Unlike Unity, which logs an error and starts nothing when the GameObject is inactive,
        /// this stub still builds and returns a Coroutine. Its first Step sees the inactive object
        /// and stops it without any message.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            m_coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in m_coroutines.ToArray())
                co.Stop();
        }

        internal override Component CloneComponent()
        {
            MonoBehaviour c = (MonoBehaviour)base.CloneComponent();
            c.m_coroutines = new List<Coroutine>();
            return c;
        }

        internal override void DestroyNow()
        {
            StopAllCoroutines();
            base.DestroyNow();
        }
    }
}
