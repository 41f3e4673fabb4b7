// Stand-in for Unity's UnityEngine.UI auto layout (engine), plainly: LayoutElement, Vertical/HorizontalLayoutGroup
// (stack the active children from the top-left with padding and spacing), GridLayoutGroup (kept, places nothing),
// ContentSizeFitter (preferred size) and LayoutRebuilder.ForceRebuildLayoutImmediate (children first).
// A child's preferred size: its LayoutElement's, else its layout group's, else its Text's, else its rect's.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float preferredWidth = -1, preferredHeight = -1;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();

        internal RectTransform rectTransform => transform as RectTransform;

        /// <summary>The active children that take part in the layout.</summary>
        internal List<RectTransform> LayoutChildren => rectTransform.children.OfType<RectTransform>()
            .Where(c => c.gameObject.activeSelf && !(c.GetComponent<LayoutElement>() is LayoutElement e && e.enabled && e.ignoreLayout)).ToList();

        internal virtual void Arrange() { }
        internal virtual float Preferred(int axis) => rectTransform.rect.size[axis];
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;

        private int Axis => this is VerticalLayoutGroup ? 1 : 0;
        private float Padding(int axis) => axis == 0 ? padding.left + padding.right : padding.top + padding.bottom;

        internal override void Arrange()
        {
            float position = Axis == 1 ? padding.top : padding.left;
            foreach (RectTransform child in LayoutChildren)
            {
                float size = LayoutRebuilder.Preferred(child, Axis), across = child.rect.size[1 - Axis];
                child.SetInsetAndSizeFromParentEdge(Axis == 1 ? RectTransform.Edge.Top : RectTransform.Edge.Left, position, size);
                child.SetInsetAndSizeFromParentEdge(Axis == 1 ? RectTransform.Edge.Left : RectTransform.Edge.Top, Axis == 1 ? padding.left : padding.top, across);
                position += size + spacing;
            }
        }

        internal override float Preferred(int axis)
        {
            float[] sizes = LayoutChildren.Select(c => LayoutRebuilder.Preferred(c, axis)).ToArray();
            if (sizes.Length == 0) return Padding(axis);
            return Padding(axis) + (axis == Axis ? sizes.Sum() + spacing * (sizes.Length - 1) : sizes.Max());
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        public FitMode horizontalFit, verticalFit;
    }

    public static class LayoutRebuilder
    {
        /// <summary>Children first; then the object's fitter sets its preferred size and its group places its children.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            foreach (RectTransform child in layoutRoot.children.OfType<RectTransform>().Where(c => c.gameObject.activeSelf).ToArray())
            {
                ForceRebuildLayoutImmediate(child);
            }
            ContentSizeFitter fitter = layoutRoot.GetComponent<ContentSizeFitter>();
            if (fitter != null && fitter.enabled)
            {
                if (fitter.horizontalFit == ContentSizeFitter.FitMode.PreferredSize) layoutRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Preferred(layoutRoot, 0));
                if (fitter.verticalFit == ContentSizeFitter.FitMode.PreferredSize) layoutRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Preferred(layoutRoot, 1));
            }
            LayoutGroup group = layoutRoot.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) group.Arrange();
        }

        internal static float Preferred(RectTransform rect, int axis)
        {
            LayoutElement element = rect.GetComponent<LayoutElement>();
            float size = element != null && element.enabled ? (axis == 0 ? element.preferredWidth : element.preferredHeight) : -1;
            if (size >= 0) return size;
            LayoutGroup group = rect.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) return group.Preferred(axis);
            Text text = rect.GetComponent<Text>();
            if (text != null && text.enabled) return axis == 0 ? text.preferredWidth : text.preferredHeight;
            return rect.rect.size[axis];
        }
    }
}
