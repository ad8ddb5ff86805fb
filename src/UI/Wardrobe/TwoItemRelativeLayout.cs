/*
 * Layout group that places at most two active children side by side using anchors. The first child
 * takes FirstItemWidth of the width and the second takes the rest. Both layout passes run the same
 * Calculate, which deactivates any active children beyond the second.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Wardrobe
{
	public class TwoItemRelativeLayout : LayoutGroup
	{
		[SerializeField] [Range(0f, 1f)] public float FirstItemWidth;

		public override void CalculateLayoutInputVertical()
		{
		}

		public override void SetLayoutHorizontal()
		{
            Calculate();
		}

		void Calculate()
		{
			var childTransforms = rectChildren.Where(x => x.gameObject.activeInHierarchy).ToArray();

			// Children past the second are switched off, so they drop out of later passes.
			if (childTransforms.Count() > 2)
			{
				for (var i = 2; i < childTransforms.Count(); i++)
				{
					childTransforms[i].gameObject.SetActive(false);
				}
				childTransforms = childTransforms.ToList().GetRange(0, 2).ToArray();
			}

			if (!childTransforms.Any())
				return;

			var first = childTransforms.First();
			var last = childTransforms.Last();
			var firstRT = first.transform as RectTransform;
			var lastRT = last.transform as RectTransform;

			if (first == last)
			{
				// A single child is centred with a margin of half FirstItemWidth on each side: 0.4
				// gives x from 0.2 to 0.8.
				firstRT.anchorMin = new Vector2(FirstItemWidth / 2, 0);
				firstRT.anchorMax = new Vector2(1 - FirstItemWidth / 2, 1);
				m_Tracker.Clear();
				m_Tracker.Add(this, firstRT, DrivenTransformProperties.AnchorMaxX | DrivenTransformProperties.AnchorMaxY | DrivenTransformProperties.AnchorMinX | DrivenTransformProperties.AnchorMinY);
			}
			else
			{
				// With two children, FirstItemWidth 0.4 puts the first from 0 to 0.4 and the
				// second from 0.4 to 1.
				firstRT.anchorMin = new Vector2(0, 0);
				firstRT.anchorMax = new Vector2(FirstItemWidth, 1);

				lastRT.anchorMin = new Vector2(FirstItemWidth, 0);
				lastRT.anchorMax = new Vector2(1, 1);
				m_Tracker.Clear();
				m_Tracker.Add(this, firstRT, DrivenTransformProperties.AnchorMaxX | DrivenTransformProperties.AnchorMaxY | DrivenTransformProperties.AnchorMinX | DrivenTransformProperties.AnchorMinY);
				m_Tracker.Add(this, lastRT, DrivenTransformProperties.AnchorMaxX | DrivenTransformProperties.AnchorMaxY | DrivenTransformProperties.AnchorMinX | DrivenTransformProperties.AnchorMinY);
			}
		}

		public override void SetLayoutVertical()
		{
			Calculate();
		}
	}
}
