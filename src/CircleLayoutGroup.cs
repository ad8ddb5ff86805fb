/*
 * Lays out its children on a ring by setting their anchors, not their positions. Each child gets
 * an anchor box Width by Heihgt, given as fractions of this rect and centred on a point of the
 * ring. A single child is centred on the pivot. Calculate runs in both the horizontal and the
 * vertical layout passes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CircleLayoutGroup : LayoutGroup
{
    [Range(0.05f,0.5f)]
    public float Heihgt;
    [Range(0.05f,0.5f)]
    public float Width;
    /// <summary>
    /// Reports no vertical layout input; placement comes only from the anchors set in Calculate.
    /// </summary>
    public override void CalculateLayoutInputVertical()
    {
        
    }

    public override void SetLayoutHorizontal()
    {
        Calculate();
    }

    public override void SetLayoutVertical()
    {
        Calculate();
    }

    private void Calculate()
    {
        // Angle step between children. With 4 children it is π/2, so they sit at 0°, 90°, 180° and
        // 270°.
        float ratio = 2 * Mathf.PI / rectChildren.Count;

        if (rectChildren.Count == 1)
        {
            var child = rectChildren[0];
            
            // Registering the driven properties makes Unity treat them as set by this group, so
            // they are locked in the inspector.
            m_Tracker.Add(this, child,
                DrivenTransformProperties.AnchoredPosition |
                DrivenTransformProperties.AnchorMin |
                DrivenTransformProperties.AnchorMax |
                DrivenTransformProperties.SizeDelta);

            var pivotX = rectTransform.pivot.x;
            var pivotY = rectTransform.pivot.y;
            child.anchorMin = new Vector2(
                Mathf.Min((pivotX) - Width / 2, (pivotX) + Width / 2),
                Mathf.Min((pivotY) - Heihgt / 2, (pivotY) + Heihgt / 2));
            child.anchorMax = new Vector2(
                Mathf.Max((pivotX) - Width / 2, (pivotX) + Width / 2),
                Mathf.Max(pivotY - Heihgt / 2, pivotY + Heihgt / 2));
        }
        else
        {
            for (var i = 0; i < rectChildren.Count; i++)
            {
                var rect = rectChildren[i];
                
                m_Tracker.Add(this, rect,
                    DrivenTransformProperties.AnchoredPosition |
                    DrivenTransformProperties.AnchorMin |
                    DrivenTransformProperties.AnchorMax |
                    DrivenTransformProperties.SizeDelta);

                // The ring radius is a quarter of this rect in anchor units. With pivot 0.5 and i
                // = 0, x = 0.75 and y = 0.5.
                var x = rectTransform.pivot.x + Mathf.Cos(ratio * i) / 4;
                var y = rectTransform.pivot.y + Mathf.Sin(ratio * i) / 4;
                // With Width 0.2 the child at x = 0.75 gets anchors from 0.65 to 0.85. Min and Max
                // keep anchorMin at or below anchorMax.
                rect.anchorMin = new Vector2(Mathf.Min(x - Width/2, x + Width/2), Mathf.Min(y - Heihgt/2, y + Heihgt/2));
                rect.anchorMax = new Vector2(Mathf.Max(x - Width/2, x + Width/2), Mathf.Max(y - Heihgt/2, y + Heihgt/2));
            }
        }
    }
}
