// Stand-in for the Unity engine: Transform and RectTransform, with plain parent-child math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> _children = new List<Transform>();

        private Transform _parent;

        [field: SerializeField] public Vector3 localPosition { get; set; }

        [field: SerializeField] public Quaternion localRotation { get; set; } = Quaternion.identity;

        [field: SerializeField] public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => _parent ? _parent.TransformPoint(localPosition) : localPosition;
            set => localPosition = _parent ? _parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => _parent ? _parent.rotation * localRotation : localRotation;
            set => localRotation = _parent ? Quaternion.Inverse(_parent.rotation) * value : value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Vector3 lossyScale => _parent ? Vector3.Scale(_parent.lossyScale, localScale) : localScale;

        public Transform parent => _parent;

        public Transform root => _parent ? _parent.root : this;

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        /// <summary>
        /// Matches only direct children by exact name, unlike Unity, whose Find also follows
        /// slash-separated paths into deeper descendants.
        /// </summary>
        public Transform Find(string name)
        {
            foreach (var child in _children)
            {
                if (child.name == name)
                    return child;
            }
            return null;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return _parent ? _parent.TransformPoint(p) : p;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = (_parent ? _parent.InverseTransformPoint(point) : point) - localPosition;
            p = Quaternion.Inverse(localRotation) * p;
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var wasActive = gameObject.activeInHierarchy;
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            Attach(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = parent ? parent.lossyScale : Vector3.one;
                localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }
            if (wasActive != gameObject.activeInHierarchy)
                gameObject.ApplyActive(!wasActive);
        }

        internal void Attach(Transform parent)
        {
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        [field: SerializeField] public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        /// <summary>
        /// Equal to localPosition here, whereas Unity measures anchoredPosition from the anchors
        /// and pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// Always centred on the origin, as if the pivot were at the middle; Unity offsets the rect
        /// by the actual pivot.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        /// <summary>
        /// Sets sizeDelta directly and ignores anchors, which matches Unity only when both anchors
        /// on that axis coincide.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }
    }
}
