// Stands in for Unity's Transform and RectTransform: local position/rotation/scale with world values
// derived through the parents, the child list, SetParent, Translate, Rotate. RectTransform keeps
// anchors, pivot, sizeDelta and anchoredPosition (Unity's formulas); no layout or rendering.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        #region World values

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            // Multiplies the scales axis by axis and ignores any rotation between levels, whereas
            // Unity's lossyScale also reflects a rotated parent with uneven scale.
            get { return _parent == null ? localScale : Scale(_parent.lossyScale, localScale); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Scale(localScale, point);
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = _parent == null ? point : _parent.InverseTransformPoint(point);
            Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Divide(v.x, localScale.x), Divide(v.y, localScale.y), Divide(v.z, localScale.z));
        }

        // Moves along the object's own axes.
        public void Translate(float x, float y, float z)
        {
            position += rotation * new Vector3(x, y, z);
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation.x, translation.y, translation.z);
        }

        // Turns around the object's own axes.
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        private static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        #endregion

        #region Hierarchy

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            // Unlike Unity, which refuses a new parent that is this transform or one of its
            // descendants, no such check is made here.
            if (ReferenceEquals(newParent, _parent))
            {
                return;
            }
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            Engine.Refresh(gameObject);
        }

        // Puts another transform (a RectTransform asked for by AddComponent) in this one's place.
        internal void ReplaceWith(Transform other)
        {
            other.localPosition = localPosition;
            other.localRotation = localRotation;
            other.localScale = localScale;
            other._parent = _parent;
            if (_parent != null)
            {
                _parent._children[_parent._children.IndexOf(this)] = other;
            }
            foreach (Transform child in _children)
            {
                child._parent = other;
            }
            other._children.AddRange(_children);
            _children.Clear();
            _parent = null;
            _gameObject.AttachTransform(other);
            _destroyed = true;
        }

        #endregion
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        // Size = the parent's rect stretched by the anchors, plus sizeDelta; the origin is at the pivot.
        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentRect.size;
                var size = new Vector2(parentSize.x * (anchorMax.x - anchorMin.x) + sizeDelta.x, parentSize.y * (anchorMax.y - anchorMin.y) + sizeDelta.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        // Position of the pivot relative to the anchor reference point in the parent's rect.
        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set
            {
                Vector2 local = value + AnchorReference;
                localPosition = new Vector3(local.x, local.y, localPosition.z);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y)); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += new Vector2(offset.x * pivot.x, offset.y * pivot.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += new Vector2(offset.x * (1f - pivot.x), offset.y * (1f - pivot.y));
            }
        }

        private Rect ParentRect
        {
            get { return _parent is RectTransform parentRect ? parentRect.rect : new Rect(0f, 0f, 0f, 0f); }
        }

        private Vector2 AnchorReference
        {
            get
            {
                Rect parentRect = ParentRect;
                float ax = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x, ay = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
                return new Vector2(parentRect.x + parentRect.width * ax, parentRect.y + parentRect.height * ay);
            }
        }
    }
}
