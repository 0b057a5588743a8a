// Stand-in for Unity's AudioSource and AudioClip: a source plays its clip for the clip's length
// at its pitch (or until stopped when it loops); AudioClip.Create gives a clip of a length.
namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1;

        public float pitch { get; set; } = 1;

        public float spread { get; set; }

        /// <summary>
        /// True from Play until Stop, or until the clip has played through once when not looping.
        /// </summary>
        public bool isPlaying =>
            _playing && clip != null && (loop || Time.time - _startTime < clip.length / Mathf.Abs(pitch));

        /// <summary>
        /// Plays the clip from its start; a source that is disabled or has no clip plays nothing.
        /// </summary>
        public void Play()
        {
            if (!isActiveAndEnabled || clip == null)
            {
                return;
            }
            _playing = true;
            _startTime = Time.time;
        }

        public void Stop()
        {
            _playing = false;
        }
    }

    public partial class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }
}
