// Stand-in for Unity's UnityEngine.Transform and RectTransform (engine): the parent chain with local and world
// position, rotation and scale, sibling order, and the UI rect with Unity's anchor/pivot/sizeDelta formulas.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        public virtual Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles => localRotation.eulerAngles;
        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 position
        {
            get { return parent is null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent is null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent is null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 lossyScale => parent is null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent is null ? local : parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (!(parent is null)) p = parent.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        /// <summary>About the world axes (the one Space the project uses).</summary>
        public void Rotate(Vector3 eulers, Space relativeTo) => rotation = Quaternion.Euler(eulers) * rotation;

        public void LookAt(Transform target)
        {
            Vector3 direction = target.position - position;
            if (direction.magnitude > 1e-6f) rotation = Quaternion.LookRotation(direction, Vector3.up);
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>The descendant at the "child/grandchild/..." path (first of each name), or null.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(c => c.gameObject.name == part);
                if (current is null) return null;
            }
            return current;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentTransform) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            // Nothing stops a parent that is this transform or one of its descendants, which would
            // make a cycle. Unity refuses such a parent with an error.
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = parent is null ? scale : Divide(scale, parent.lossyScale);
            }
            Engine.Refresh(gameObject);
        }

        /// <summary>
        /// A root gives 0 here. In Unity, a root's index is its place among the scene's root
        /// objects.
        /// </summary>
        public int GetSiblingIndex() => parentTransform is null ? 0 : parentTransform.children.IndexOf(this);

        public void SetAsLastSibling()
        {
            if (parentTransform is null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Top }

        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchoredPosition;
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { set { m_AnchorMin = value; } }
        public Vector2 anchorMax { set { m_AnchorMax = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { set { m_Pivot = value; } }

        private Vector2 ParentSize => parent is RectTransform p ? p.rect.size : Vector2.zero;

        /// <summary>In local space: size from the parent's rect, the anchors and sizeDelta; placed by the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>The point in the parent's rect that anchoredPosition is measured from.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                if (!(parent is RectTransform p)) return Vector2.zero;
                Rect r = p.rect;
                Vector2 a = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                return new Vector2(r.x + r.width * a.x, r.y + r.height * a.y);
            }
        }

        public override Vector3 localPosition
        {
            get { Vector2 p = AnchorReference + m_AnchoredPosition; return new Vector3(p.x, p.y, m_LocalPosition.z); }
            set { m_AnchoredPosition = (Vector2)value - AnchorReference; m_LocalPosition.z = value.z; }
        }

        public Vector2 offsetMin
        {
            set
            {
                Vector2 offset = value - (m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot));
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            set
            {
                Vector2 offset = value - (m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot));
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            m_SizeDelta[i] = size - ParentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int i = edge == Edge.Top ? 1 : 0;
            m_AnchorMin[i] = m_AnchorMax[i] = i;
            m_SizeDelta[i] = size;
            m_AnchoredPosition[i] = i == 1 ? -inset - size * (1 - m_Pivot[i]) : inset + size * m_Pivot[i];
        }

        /// <summary>World corners: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
