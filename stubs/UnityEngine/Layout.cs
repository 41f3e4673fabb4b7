// Stand-in for Unity's UnityEngine.UI auto layout (engine), plainly: LayoutElement (ignoreLayout),
// Vertical/HorizontalLayoutGroup (stack the active children from the top-left with spacing), GridLayoutGroup (kept,
// places nothing), ContentSizeFitter (preferred height) and LayoutRebuilder.ForceRebuildLayoutImmediate (children
// first). A child's preferred size: its layout group's, else its Text's, else its rect's.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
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

        internal override void Arrange()
        {
            // Unlike Unity's layout groups, this has no padding, child alignment or force-expand,
            // so the first child sits at the top or left edge; with spacing 10 and children 30 and
            // 40 high, they go to insets 0 and 40.
            float position = 0;
            foreach (RectTransform child in LayoutChildren)
            {
                float size = LayoutRebuilder.Preferred(child, Axis), across = child.rect.size[1 - Axis];
                child.SetInsetAndSizeFromParentEdge(Axis == 1 ? RectTransform.Edge.Top : RectTransform.Edge.Left, position, size);
                child.SetInsetAndSizeFromParentEdge(Axis == 1 ? RectTransform.Edge.Left : RectTransform.Edge.Top, 0, across);
                position += size + spacing;
            }
        }

        internal override float Preferred(int axis)
        {
            float[] sizes = LayoutChildren.Select(c => LayoutRebuilder.Preferred(c, axis)).ToArray();
            if (sizes.Length == 0) return 0;
            return axis == Axis ? sizes.Sum() + spacing * (sizes.Length - 1) : sizes.Max();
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
        /// <summary>
        /// Unity's FitMode also has MinSize, and its fitter has a horizontalFit; here only a
        /// vertical PreferredSize fit is applied.
        /// </summary>
        public enum FitMode { Unconstrained, PreferredSize }

        public FitMode verticalFit;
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
            if (fitter != null && fitter.enabled && fitter.verticalFit == ContentSizeFitter.FitMode.PreferredSize)
            {
                layoutRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Preferred(layoutRoot, 1));
            }
            LayoutGroup group = layoutRoot.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) group.Arrange();
        }

        internal static float Preferred(RectTransform rect, int axis)
        {
            LayoutGroup group = rect.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) return group.Preferred(axis);
            Text text = rect.GetComponent<Text>();
            if (text != null && text.enabled) return axis == 0 ? text.preferredWidth : text.preferredHeight;
            return rect.rect.size[axis];
        }
    }
}
