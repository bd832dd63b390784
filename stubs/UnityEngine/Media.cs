// Stand-in for the Unity engine (UnityEngine): assets (Sprite, AudioClip) and the built-in components the game
// uses (AudioSource, Collider, BoxCollider, Animation), timed on simulated time.
using System;

namespace UnityEngine
{
    public class Sprite : Object
    {
        Sprite() { }

        // A blank placeholder with a name.
        public static Sprite Create(string name)
        {
            return new Sprite { name = name };
        }
    }

    public class AudioClip : Object
    {
        float m_Length;

        AudioClip() { }

        public float length { get { return m_Length; } }

        public static AudioClip Create(string name, float length)
        {
            return new AudioClip { name = name, m_Length = length };
        }
    }

    // Plays the clip for its length of simulated time, or until paused when it loops; does nothing when
    // disabled or inactive.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        [NonSerialized] bool m_Playing;
        [NonSerialized] double m_End;

        public void Play()
        {
            if (!isActiveAndEnabled || clip is null)
                return;
            m_Playing = true;
            m_End = PlayerLoop.time + clip.length;
        }

        public void Pause() { m_Playing = false; }

        public bool isPlaying { get { return m_Playing && isActiveAndEnabled && (loop || PlayerLoop.time < m_End); } }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public class BoxCollider : Collider
    {
    }

    // An animation of `length` seconds of simulated time.
    public class Animation : Behaviour
    {
        public float length = 1f;
        [NonSerialized] bool m_Playing;
        [NonSerialized] double m_End;

        public bool Play()
        {
            if (!isActiveAndEnabled)
                return false;
            m_Playing = true;
            m_End = PlayerLoop.time + length;
            return true;
        }

        public bool isPlaying { get { return m_Playing && isActiveAndEnabled && PlayerLoop.time < m_End - 1e-6; } }
    }
}
