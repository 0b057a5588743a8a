// Stand-in for Unity's physics: Rigidbody, Collider, Collision and Physics.OverlapSphere. Bodies
// are not simulated: a Rigidbody keeps the velocity forces give it, a collider sits at its
// transform's position with no size, and the host delivers contacts with Physics.Collide
// (stand-in only), as the physics engine would report them.
using System.Linq;

namespace UnityEngine
{
    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public float mass { get; set; } = 1;

        /// <summary>
        /// The velocity change a force (Unity's default ForceMode.Force) gives over one fixed step,
        /// applied at once rather than at the next physics step.
        /// </summary>
        public void AddForce(Vector3 force)
        {
            velocity += force * Time.fixedDeltaTime / mass;
        }
    }

    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>
        /// The Rigidbody this collider moves with: on its GameObject or a parent.
        /// </summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>
        /// Has no size: it is inside a sphere when its position is.
        /// </summary>
        internal bool IsWithin(Vector3 center, float radius)
        {
            return (transform.position - center).sqrMagnitude <= radius * radius;
        }

        internal bool isLive => (bool)this && enabled && gameObject.activeInHierarchy;
    }

    /// <summary>
    /// A contact as one side sees it: the other side's collider.
    /// </summary>
    public partial class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
        }

        public Collider collider { get; }

        public Transform transform => collider.transform;
    }

    public static partial class Physics
    {
        /// <summary>
        /// The enabled colliders of the scene whose positions lie within the sphere.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Object.FindObjectsOfType<Collider>().Where(x => x.isLive && x.IsWithin(position, radius)).ToArray();
        }

        /// <summary>
        /// Stand-in only: a and b have met. When either is a trigger both sides get
        /// OnTriggerEnter(the other collider), else OnCollisionEnter(Collision); each message goes
        /// to the collider's GameObject and to its Rigidbody's when that is another, disabled
        /// behaviours included, as Unity does.
        /// </summary>
        public static void Collide(Collider a, Collider b)
        {
            if (!a.isLive || !b.isLive)
            {
                return;
            }
            var trigger = a.isTrigger || b.isTrigger;
            Deliver(a, b, trigger);
            Deliver(b, a, trigger);
        }

        private static void Deliver(Collider self, Collider other, bool trigger)
        {
            object message = trigger ? (object)other : new Collision(other);
            var name = trigger ? "OnTriggerEnter" : "OnCollisionEnter";
            self.gameObject.SendMessage(name, message);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                body.gameObject.SendMessage(name, message);
            }
        }
    }
}
