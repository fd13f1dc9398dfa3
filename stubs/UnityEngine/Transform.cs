// Stand-in for Unity's Transform and RectTransform: the hierarchy and plain positions (world = parent world + local).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal Transform _home;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Vector3 position
        {
            // World position here is the parent's world position plus localPosition, ignoring the
            // parent's rotation and scale, which Unity applies to localPosition.
            get => _parent is null ? _localPosition : _parent.position + _localPosition;
            set => _localPosition = _parent is null ? value : value - _parent.position;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set
            {
                Quaternion p = _parent is null ? Quaternion.identity : _parent.rotation;
                _localRotation = new Quaternion(-p.x, -p.y, -p.z, p.w) * value;
            }
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => _localRotation = Quaternion.Euler(value);
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self)
            {
                _localRotation = _localRotation * Quaternion.Euler(eulers);
            }
            else
            {
                rotation = Quaternion.Euler(eulers) * rotation;
            }
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current?._children.Find(c => c.name == part);
            }
            return current;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _parent))
            {
                return;
            }
            for (Transform t = parent; t is not null; t = t._parent)
            {
                if (ReferenceEquals(t, this))
                {
                    return;
                }
            }
            Vector3 world = position;
            Quaternion worldRotation = rotation;
            Detach();
            Attach(parent);
            if (parent is not null)
            {
                foreach (GameObject go in _gameObject.Hierarchy())
                {
                    go._inScene = parent._gameObject._inScene;
                }
            }
            if (_parent is null && _gameObject._inScene)
            {
                Engine.Roots.Add(_gameObject);
            }
            // Only position and rotation are kept here; Unity's SetParent with worldPositionStays
            // also adjusts localScale to keep the world scale, which this stub leaves unchanged.
            if (worldPositionStays)
            {
                position = world;
                rotation = worldRotation;
            }
            Engine.Refresh(_gameObject);
        }

        public int GetSiblingIndex() => Siblings().IndexOf(_gameObject);

        public void SetSiblingIndex(int index)
        {
            if (_parent is null)
            {
                Move(Engine.Roots, _gameObject, index);
            }
            else
            {
                Move(_parent._children, this, index);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        private List<GameObject> Siblings() => _parent is null ? Engine.Roots : _parent._children.ConvertAll(c => c._gameObject);

        private static void Move<T>(List<T> list, T item, int index)
        {
            if (list.Remove(item))
            {
                list.Insert(Math.Clamp(index, 0, list.Count), item);
            }
        }

        // Raw hierarchy links, no messages and no scene bookkeeping beyond the root list.
        internal void Detach()
        {
            if (_parent is null)
            {
                Engine.Roots.Remove(_gameObject);
            }
            else
            {
                _parent._children.Remove(this);
            }
            _parent = null;
        }

        internal void Attach(Transform parent)
        {
            _parent = parent;
            _home ??= parent;
            parent?._children.Add(this);
        }

        internal virtual void CopyFrom(Transform source)
        {
            _localPosition = source._localPosition;
            _localRotation = source._localRotation;
            _localScale = source._localScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        // The pivot's place relative to the anchors, kept as the local x and y.
        public Vector2 anchoredPosition
        {
            get => new Vector2(_localPosition.x, _localPosition.y);
            set => _localPosition = new Vector3(value.x, value.y, _localPosition.z);
        }

        /// <summary>
        /// The rect comes from sizeDelta and pivot alone; in Unity, anchors set apart also add a
        /// share of the parent's size to the rect.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        internal override void CopyFrom(Transform source)
        {
            base.CopyFrom(source);
            if (source is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                pivot = r.pivot;
            }
        }
    }
}
