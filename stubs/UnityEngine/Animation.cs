// Stand-in for UnityEngine.Animation, AnimationClip, AnimationState, WrapMode and AnimationBlendMode: a
// player holds clips by name, each with its state; each frame it advances the enabled states' time and
// fades their weights toward the Blend target; it renders nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    public enum AnimationBlendMode
    {
        Blend = 0,
        Additive = 1,
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float speed = 1;
        public int layer;
        public AnimationBlendMode blendMode;
        public bool enabled;
        public float weight;
        public float time;
        internal float m_targetWeight;
        internal float m_fadeSpeed;

        public float length { get { return clip.length; } }

        internal void Advance(float dt)
        {
            if (m_fadeSpeed > 0)
            {
                float step = m_fadeSpeed * dt;
                weight = weight < m_targetWeight ? Mathf.Min(weight + step, m_targetWeight) : Mathf.Max(weight - step, m_targetWeight);
                if (weight == m_targetWeight)
                    m_fadeSpeed = 0;
            }
            if (!enabled)
                return;
            time += dt * speed;
            if (time < length)
                return;
            // PingPong wraps time back to the start here, the same as Loop, whereas Unity's
            // PingPong plays the clip forward and then backward. Default stops at the end here,
            // the same as Once, whereas Unity's Default takes the wrap mode set higher up.
            if (clip.wrapMode == WrapMode.Loop || clip.wrapMode == WrapMode.PingPong)
                time = length > 0 ? Mathf.Repeat(time, length) : 0;
            else if (clip.wrapMode != WrapMode.ClampForever)
            {
                enabled = false;
                time = 0;
            }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_states = new List<AnimationState>();

        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
        {
            get { return m_states.Find(s => s.name == name); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_states.Add(new AnimationState { name = newName, clip = clip });
        }

        public void RemoveClip(string clipName)
        {
            m_states.RemoveAll(s => s.name == clipName);
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state == null ? null : state.clip;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state == null)
                return;
            state.enabled = false;
            state.time = 0;
            state.m_fadeSpeed = 0;
        }

        /// <summary>
        /// Plays the clip and fades its weight to targetWeight over fadeLength seconds (at once for 0).
        /// </summary>
        public void Blend(string name, float targetWeight, float fadeLength)
        {
            AnimationState state = this[name];
            if (state == null)
                return;
            state.enabled = true;
            state.m_targetWeight = targetWeight;
            state.m_fadeSpeed = fadeLength > 0 ? Mathf.Abs(targetWeight - state.weight) / fadeLength : 0;
            if (fadeLength <= 0)
                state.weight = targetWeight;
        }

        void Update()
        {
            foreach (AnimationState s in m_states.ToArray())
                s.Advance(Time.deltaTime);
        }

        public IEnumerator GetEnumerator()
        {
            return m_states.ToArray().GetEnumerator();
        }

        internal override void ResetClone()
        {
            base.ResetClone();
            List<AnimationState> states = m_states;
            m_states = new List<AnimationState>();
            foreach (AnimationState s in states)
                AddClip(s.clip, s.name);
        }
    }
}
