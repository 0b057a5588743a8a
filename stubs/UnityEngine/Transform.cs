// Stand-in for Unity's UnityEngine.Transform: the hierarchy, and positions and rotations
// (no scale) relative to the parent.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => _parent;

        public Transform root => _parent == null ? this : _parent.root;

        public int childCount => children.Count;

        public Vector3 position
        {
            // The parent's localScale is ignored, unlike Unity, where it also scales the child's
            // localPosition.
            get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
            set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var worldPosition = position;
            var worldRotation = rotation;
            var wasActive = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (p != null)
            {
                gameObject.sceneData = p.root.gameObject.sceneData;
                if (p.gameObject.isAsset && !gameObject.isAsset)
                {
                    Engine.MakePrefab(gameObject);
                }
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            if (wasActive != gameObject.activeInHierarchy)
            {
                Engine.ActivationChanged(gameObject, !wasActive);
            }
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t._parent)
            {
                if (t == p)
                {
                    return true;
                }
            }
            return false;
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in children.ToArray())
            {
                foreach (var t in child.SelfAndDescendants())
                {
                    yield return t;
                }
            }
        }
    }
}
