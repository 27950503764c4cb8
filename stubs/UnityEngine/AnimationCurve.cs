// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe: a curve through keys, evaluated with Hermite
// interpolation over the keys' tangents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set
            {
                m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return m_Keys.Count; } }
        public Keyframe this[int index] { get { return m_Keys[index]; } }

        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0)
                return 0f;
            if (time <= m_Keys[0].time)
                return m_Keys[0].value;
            Keyframe last = m_Keys[m_Keys.Count - 1];
            if (time >= last.time)
                return last.value;
            for (int i = 1; i < m_Keys.Count; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (time > b.time)
                    continue;
                float dt = b.time - a.time;
                if (dt <= 0f)
                    return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
                // Unity treats an infinite tangent as a step, holding the left key's value until
                // the next key. This stub takes it as a flat tangent, so the segment still eases
                // smoothly between the two values.
                float outTangent = float.IsInfinity(a.outTangent) ? 0f : a.outTangent;
                float inTangent = float.IsInfinity(b.inTangent) ? 0f : b.inTangent;
                return h00 * a.value + h10 * dt * outTangent + h01 * b.value + h11 * dt * inTangent;
            }
            return last.value;
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    public enum WrapMode
    {
        Default = 0,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }
}
