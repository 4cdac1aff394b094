// Stand-in for Unity's AudioSource, AudioClip and CanvasGroup (called members only).
namespace UnityEngine
{
    /// <summary>Sound data; only its length matters here.</summary>
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { m_name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    /// <summary>
    /// Plays nothing audible: Play counts in playCount and isPlaying holds until the clip's
    /// length has passed (a looping or clip-less source plays until disabled).
    /// </summary>
    public class AudioSource : Behaviour
    {
        private float m_volume = 1f;
        private bool m_playing;
        private double m_startTime;

        /// <summary>How many times Play started a sound (not Unity API: for tests).</summary>
        public int playCount;

        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;

        public float volume
        {
            get => m_volume;
            set => m_volume = Mathf.Clamp01(value);
        }

        public bool isPlaying
        {
            get
            {
                if (m_playing && !loop && clip != null && Time.timeAsDouble - m_startTime >= clip.length) m_playing = false;
                return m_playing;
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source", this);
                return;
            }
            playCount++;
            m_playing = true;
            m_startTime = Time.timeAsDouble;
        }

        private void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        private void OnDisable() => m_playing = false;
    }

    /// <summary>Alpha and input switches for a UI subtree.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
