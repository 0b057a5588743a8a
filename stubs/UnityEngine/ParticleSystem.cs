// Stand-in for Unity's ParticleSystem: Play starts it and it plays for its duration.
namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        private bool _playing;
        private float _startTime;

        public float duration { get; set; } = 5;

        public bool isPlaying => _playing && Time.time - _startTime < duration;

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
        }
    }
}
