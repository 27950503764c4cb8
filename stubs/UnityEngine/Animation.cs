// Stand-in for Unity's legacy UnityEngine.Animation, AnimationState and AnimationClip: hold their clips and
// states; nothing is sampled. A played clip counts as playing until its length has passed on the Host's clock.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        AnimationClip m_Clip;

        public AnimationClip clip
        {
            get { return m_Clip; }
            set
            {
                m_Clip = value;
                if (value != null && Find(value.name) == null)
                    AddClip(value, value.name);
            }
        }

        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        // A state asked for by a name no clip holds is made with a blank clip (the clip the prefab would hold).
        public AnimationState this[string name]
        {
            get { return StateOrBlank(name); }
        }

        AnimationState Find(string name)
        {
            foreach (AnimationState state in m_States)
                if (state.name == name)
                    return state;
            return null;
        }

        AnimationState StateOrBlank(string name)
        {
            AnimationState state = Find(name);
            if (state == null && name != null)
            {
                AddClip(new AnimationClip { name = name }, name);
                state = Find(name);
            }
            return state;
        }

        public bool Play()
        {
            return m_Clip != null && Play(m_Clip.name);
        }

        public bool Play(PlayMode mode)
        {
            return Play();
        }

        public bool Play(string animation)
        {
            // Unity returns false when no clip of that name is held. Here an unknown non-null name
            // gets a new state over a blank clip, so it still plays and returns true.
            AnimationState played = StateOrBlank(animation);
            if (played == null)
                return false;
            foreach (AnimationState state in m_States)
                if (state != played)
                    state.Stop();
            played.Start();
            return true;
        }

        public bool Play(string animation, PlayMode mode)
        {
            return Play(animation);
        }

        public void Stop()
        {
            foreach (AnimationState state in m_States)
                state.Stop();
        }

        public void Stop(string name)
        {
            Find(name)?.Stop();
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_States.Add(new AnimationState(clip, newName));
            if (m_Clip == null)
                m_Clip = clip;
        }

        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame)
        {
            AddClip(clip, newName);
        }

        public void RemoveClip(string clipName)
        {
            m_States.RemoveAll(s => s.name == clipName);
        }

        public void RemoveClip(AnimationClip clip)
        {
            m_States.RemoveAll(s => s.clip == clip);
        }

        public AnimationClip GetClip(string name)
        {
            return Find(name)?.clip;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(m_States).GetEnumerator();
        }
    }

    public sealed class AnimationState
    {
        float m_StartTime = -1f;
        float m_TimeOffset;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
            wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        internal void Start()
        {
            m_StartTime = Time.time;
            m_TimeOffset = 0f;
            enabled = true;
        }

        internal void Stop()
        {
            m_StartTime = -1f;
            enabled = false;
        }

        internal bool IsRunning
        {
            get
            {
                if (m_StartTime < 0f)
                    return false;
                if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever)
                    return true;
                return speed != 0f && time < length && time >= 0f;
            }
        }

        public AnimationClip clip { get; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        public float time
        {
            get { return m_StartTime < 0f ? m_TimeOffset : m_TimeOffset + (Time.time - m_StartTime) * speed; }
            set
            {
                m_TimeOffset = value;
                if (m_StartTime >= 0f)
                    m_StartTime = Time.time;
            }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 1f; }
            set { time = value * length; }
        }
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
    }

    /// <summary>
    /// Unity's PlayMode has StopSameLayer and StopAll, and by default stops only states on the same
    /// layer. This enum has no members, and each Play overload ignores its mode and stops every
    /// other state whatever its layer.
    /// </summary>
    public enum PlayMode
    {
    }
}
