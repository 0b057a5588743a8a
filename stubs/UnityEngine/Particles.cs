// Stand-in for Unity's ParticleSystem (its shape module, loop, play state and duration),
// ParticleSystemShapeType, Renderer and MeshRenderer. No particles are drawn: a system knows
// whether it plays, and one that does not loop stops at the end of its duration.
namespace UnityEngine
{
    public enum ParticleSystemShapeType
    {
        Cone = 4,
        MeshRenderer = 13
    }

    public partial class Renderer : Component
    {
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class ParticleSystem : Component
    {
        private ParticleSystemShapeType _shapeType = ParticleSystemShapeType.Cone;
        private MeshRenderer _meshRenderer;
        private float _duration = 5;
        private bool _loop = true;
        private bool _playing;
        private float _cycleStart;

        /// <summary>
        /// A view onto the system's shape settings: writing through a copy changes the system.
        /// </summary>
        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system)
            {
                _system = system;
            }

            public ParticleSystemShapeType shapeType
            {
                get { return _system._shapeType; }
                set { _system._shapeType = value; }
            }

            public MeshRenderer meshRenderer
            {
                get { return _system._meshRenderer; }
                set { _system._meshRenderer = value; }
            }
        }

        public ShapeModule shape => new ShapeModule(this);

        /// <summary>
        /// Seconds of one cycle (set in Unity through its main module).
        /// </summary>
        public float duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        /// <summary>
        /// A playing system that stops looping ends with its current cycle.
        /// </summary>
        public bool loop
        {
            get { return _loop; }
            set
            {
                if (_loop && !value && _playing && _duration > 0)
                {
                    _cycleStart += (float)System.Math.Floor((Time.time - _cycleStart) / _duration) * _duration;
                }
                _loop = value;
            }
        }

        public bool isPlaying => _playing && gameObject.activeInHierarchy && (_loop || Time.time < _cycleStart + _duration);

        public void Play()
        {
            if (!isPlaying)
            {
                _playing = true;
                _cycleStart = Time.time;
            }
        }
    }
}
