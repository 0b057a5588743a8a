// Stand-in for Unity's AudioSource and AudioClip: nothing is heard; a source knows what it plays
// and, from the clip's length and its pitch, when a clip that does not loop has ended.
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        public int samples { get; private set; }

        public int frequency { get; private set; }

        /// <summary>
        /// Seconds: samples over frequency.
        /// </summary>
        public float length => frequency > 0 ? (float)samples / frequency : 0;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public partial class AudioSource : Behaviour
    {
        private float _volume = 1;
        private bool _playing;
        private float _endTime;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float pitch { get; set; } = 1;

        public float spread { get; set; }

        /// <summary>
        /// Kept between 0 and 1, as Unity does.
        /// </summary>
        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// Playing from Play until Stop, or until a clip that does not loop has ended.
        /// </summary>
        public bool isPlaying => _playing && isActiveAndEnabled && (loop || Time.time < _endTime);

        /// <summary>
        /// Plays the clip from its start; a disabled source or one without a clip plays nothing.
        /// </summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            _playing = clip != null;
            _endTime = pitch == 0 ? float.MaxValue : Time.time + (clip != null ? clip.length : 0) / Mathf.Abs(pitch);
        }

        public void Stop()
        {
            _playing = false;
        }
    }
}
