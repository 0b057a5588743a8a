// Stand-in for Unity's StateMachineBehaviour and AnimatorStateInfo, with a stand-in-only way to
// make an Animator enter and leave a state: its behaviours get OnStateEnter / OnStateExit.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>
        /// The speed multiplier of the state (its speed parameter's value).
        /// </summary>
        public float speedMultiplier { get; internal set; }
    }

    public partial class Animator
    {
        private StateMachineBehaviour[] _stateBehaviours = new StateMachineBehaviour[0];
        private AnimatorStateInfo _stateInfo;

        /// <summary>
        /// Stand-in only: leaves the current state, then enters one holding the given behaviours,
        /// played at speedMultiplier, on layer 0.
        /// </summary>
        public void EnterState(float speedMultiplier, params StateMachineBehaviour[] behaviours)
        {
            ExitState();
            _stateInfo = new AnimatorStateInfo { speedMultiplier = speedMultiplier };
            _stateBehaviours = behaviours;
            foreach (var b in behaviours)
            {
                b.OnStateEnter(this, _stateInfo, 0);
            }
        }

        /// <summary>
        /// Stand-in only: leaves the current state, calling its behaviours' OnStateExit.
        /// </summary>
        public void ExitState()
        {
            var left = _stateBehaviours;
            _stateBehaviours = new StateMachineBehaviour[0];
            foreach (var b in left)
            {
                b.OnStateExit(this, _stateInfo, 0);
            }
        }
    }
}
