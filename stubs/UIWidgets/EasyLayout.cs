// Stand-in for the widget set's RalvoRo.UIWidgets.EasyLayout.EasyLayout: UpdateLayout() places the active children
// from the top-left in rows of CompactConstraintCount (0: one row) with Spacing, and fits its own size to them.
using UnityEngine;
using UnityEngine.UI;

namespace RalvoRo.UIWidgets.EasyLayout
{
    public class EasyLayout : LayoutGroup
    {
        public Vector2 Spacing;
        public int CompactConstraintCount;

        public void UpdateLayout() => Arrange();

        internal override void Arrange()
        {
            float x = 0, y = 0, rowHeight = 0, width = 0;
            int inRow = 0;
            foreach (RectTransform child in LayoutChildren)
            {
                if (CompactConstraintCount > 0 && inRow == CompactConstraintCount)
                {
                    x = 0;
                    y += rowHeight + Spacing.y;
                    rowHeight = 0;
                    inRow = 0;
                }
                Vector2 size = child.rect.size;
                child.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, x, size.x);
                child.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, y, size.y);
                width = Mathf.Max(width, x + size.x);
                rowHeight = Mathf.Max(rowHeight, size.y);
                x += size.x + Spacing.x;
                inRow++;
            }
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, y + rowHeight);
        }
    }
}
