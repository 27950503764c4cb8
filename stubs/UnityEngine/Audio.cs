// Stand-in for Unity's audio (UnityEngine.AudioSource, AudioClip, AudioListener): they hold the values set on
// them; nothing is played. A source "plays" until its clip's length has passed on the Host's clock.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip()
        {
        }

        public float length { get; internal set; }
    }

    public sealed class AudioSource : Behaviour
    {
        float m_StartTime = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get
            {
                if (m_StartTime < 0f)
                    return false;
                return loop || clip == null || Time.time - m_StartTime < clip.length;
            }
        }

        public float time
        {
            get { return m_StartTime < 0f ? 0f : Time.time - m_StartTime; }
            set { m_StartTime = Time.time - value; }
        }

        public void Play() { m_StartTime = Time.time; }
        public void Play(ulong delay) { Play(); }
        public void Stop() { m_StartTime = -1f; }
        public void Pause() { m_StartTime = -1f; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
