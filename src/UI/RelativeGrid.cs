/*
 * Layout group that sizes itself from its parent and places its active children into rows using
 * anchors alone. Each row gets an equal share of the height, and each child an equal share of its
 * row's width. Both layout passes end in Calculate: the horizontal pass runs it, and the vertical
 * input pass repeats the horizontal input pass. Calculate sizes the group with SetSize, splits
 * children among rows with Balance and sets anchors in BalancedCalculate. It then picks a pivot
 * and registers the driven properties with the tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [ExecuteInEditMode]
    public class RelativeGrid : LayoutGroup
    {
        public int RowsNumber = 3;
        public int ColumnsNumber = 3;
        public bool useChildAlignment;

        /// <summary>
        /// Columns needed for the active children, ceil(children / RowsNumber), set by Calculate.
        /// </summary>
        private int CurrentColumnNumber;

        /// <summary>
        /// Counts stored by the last Calculate.
        /// </summary>
        private GridState calculateGrid = new GridState();

        /// <summary>
        /// Snapshot of child, row and column counts; Equals compares all three.
        /// </summary>
        class GridState : IEqualityComparer<GridState>
        {
            public int ChildrenCount;
            public int RowsNumber;
            public int ColumnNumber;

            public bool Equals(GridState x, GridState y)
            {
                return x.ChildrenCount == y.ChildrenCount &&
                       x.RowsNumber == y.RowsNumber &&
                       x.ColumnNumber == y.ColumnNumber;
            }

            public int GetHashCode(GridState obj)
            {
                return ChildrenCount.GetHashCode() + RowsNumber.GetHashCode();
            }
        }

        public override void CalculateLayoutInputVertical()
        {
            CalculateLayoutInputHorizontal();
        }

        public override void SetLayoutHorizontal()
        {
            Calculate();
        }

        /// <summary>
        /// Empty because Calculate sets anchors on both axes during the horizontal pass.
        /// </summary>
        public override void SetLayoutVertical()
        {
        }

        private GridState CurrentState
        {
            get
            {
                return new GridState()
                       {
                           ChildrenCount = transform.childCount,
                           RowsNumber = RowsNumber,
                           ColumnNumber = ColumnsNumber
                       };
            }
        }

        private void Calculate()
        {
            if (CurrentState == calculateGrid)
            {
                return;
            }
            calculateGrid = CurrentState;
            var enumerable = transform.Cast<RectTransform>().Where(childTransform => childTransform.gameObject.activeSelf);
            var childrenCount = transform.Cast<Transform>().Count(childTransform => childTransform.gameObject.activeSelf);
            // For example, 7 active children with RowsNumber 3 and ColumnsNumber 3 give ceil(7/3)
            // = 3 columns, a width scaler of 1, and 3 real rows each 1/3 high.
            CurrentColumnNumber = Mathf.CeilToInt((float)childrenCount / RowsNumber);
            var widthScaler = (float)CurrentColumnNumber / ColumnsNumber;
            var size = SetSize(widthScaler);
            // With fewer children than rows, only that many rows are used, so each child gets a
            // full-width row.
            var realRowNumber = childrenCount >= RowsNumber ? RowsNumber : childrenCount;
            var rowHeight = 1f / realRowNumber;
            BalancedCalculate(enumerable, realRowNumber, rowHeight);
            // The pivot is centred when rows are underfilled or there are fewer rows than columns;
            // otherwise it sits at the middle of the left edge.
            if(childrenCount < RowsNumber || RowsNumber < ColumnsNumber)
            {
                rectTransform.pivot = Vector2.one/2f;
            }else
                rectTransform.pivot = new Vector2(0, 0.5f);
            
            // When enabled, childAlignment overrides that pivot, and each of the nine TextAnchor
            // values maps to its matching corner, edge or centre.
            if (useChildAlignment)
            {
                switch (childAlignment)
                {
                    case TextAnchor.UpperLeft:
                        rectTransform.pivot = new Vector2(0, 1);
                        break;
                    case TextAnchor.UpperCenter:
                        rectTransform.pivot = new Vector2(0.5f, 1);
                        break;
                    case TextAnchor.UpperRight:
                        rectTransform.pivot = new Vector2(1, 1);
                        break;
                    case TextAnchor.MiddleLeft:
                        rectTransform.pivot = new Vector2(0, 0.5f);
                        break;
                    case TextAnchor.MiddleCenter:
                        rectTransform.pivot = new Vector2(0.5f, 0.5f);
                        break;
                    case TextAnchor.MiddleRight:
                        rectTransform.pivot = new Vector2(1, 0.5f);
                        break;
                    case TextAnchor.LowerLeft:
                        rectTransform.pivot = new Vector2(0, 0);
                        break;
                    case TextAnchor.LowerCenter:
                        rectTransform.pivot = new Vector2(0.5f, 0);
                        break;
                    case TextAnchor.LowerRight:
                        rectTransform.pivot = new Vector2(1, 0);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            // The tracker is cleared and refilled, so the group and each currently active child
            // have their anchors and size delta marked as driven by this layout.
            m_Tracker.Clear();
            m_Tracker.Add(this, rectTransform, DrivenTransformProperties.AnchorMaxX | DrivenTransformProperties.AnchorMaxY | DrivenTransformProperties.AnchorMinX |
                                               DrivenTransformProperties.AnchorMinY | DrivenTransformProperties.SizeDeltaX | DrivenTransformProperties.SizeDeltaY);

            foreach (var childTransform in enumerable)
            {

                m_Tracker.Add(this, childTransform, DrivenTransformProperties.AnchorMaxX | DrivenTransformProperties.AnchorMaxY | DrivenTransformProperties.AnchorMinX |
                                                    DrivenTransformProperties.AnchorMinY | DrivenTransformProperties.SizeDeltaX | DrivenTransformProperties.SizeDeltaY);
            }
        }

        public static int[] Balance(int amount, int rowsNumber)
        {
            // Zero children give no rows.
            if (amount == 0)
            {
                return new int[] { };
            }
            var index = 0;
            var result = new int[rowsNumber];

            // Hands children out to rows in turn, so row counts differ by at most one: 7 into 3
            // rows gives [3, 2, 2].
            for (int i = 0; i < amount; i++)
            {
                result[index]++;
                index++;
                if (index == rowsNumber)
                {
                    index = 0;
                }
            }

            var maxAmount = result.Max();
            var minAmount = result.Min();
            if (minAmount == maxAmount)
            {
                return result;
            }
            // Every row then holds either the max or the min count, so the rows are regrouped with
            // the fuller ones in the middle: [3, 2, 2] becomes [2, 3, 2].
            var maxAmountElements = result.Where(x => x == maxAmount).ToArray();
            var minAmountElements = result.Where(x => x == minAmount).ToArray();
            var halfMinAmountElements = minAmountElements.Count() / 2;
            var left = minAmountElements.Take(halfMinAmountElements).ToArray();
            var right = minAmountElements.Skip(halfMinAmountElements).ToArray();
            return left.Concat(maxAmountElements).Concat(right).ToArray();
        }

        static void BalancedCalculate(IEnumerable<RectTransform> children, int rowsNumber, float height)
        {
            // Children are read in order and filled row by row from the top.
            var rectTransforms = children as RectTransform[] ?? children.ToArray();
            var childrenInRows = Balance(rectTransforms.Length, rowsNumber);

            var childIndex = 0;
            for (var i = 0; i < childrenInRows.Length; i++)
            {
                // Row i spans downward by one height from 1 - i * height; in row 1 of three, y
                // runs from 1/3 to 2/3.
                var minY = 1 - i * height;
                for (var j = 0; j < childrenInRows[i] && childIndex < rectTransforms.Length; childIndex++, j++)
                {
                    var element = rectTransforms[childIndex];
                    // Each child in a row gets an equal width, so the second of three spans x from
                    // 1/3 to 2/3; Min and Max keep anchorMin below anchorMax.
                    var width = 1f / childrenInRows[i];
                    var minX = j * width;
                    var min = new Vector2(Mathf.Min(minX, minX + width), Mathf.Min(minY, minY - height));
                    var max = new Vector2(Mathf.Max(minX, minX + width), Mathf.Max(minY, minY - height));
                    element.anchorMin = min;
                    element.anchorMax = max;
                }
            }
        }


        private Vector2 SetSize(float widthScaler)
        {
            // Measures the parent from its local corners, so the grid takes the parent's full
            // height and its width times the scaler.
            var parent = rectTransform.parent as RectTransform;

            var corners = new Vector3[4];
            parent.GetLocalCorners(corners);
            var maxWidth = Mathf.Max(corners.Select(x => x.x).ToArray());
            var maxHeight = Mathf.Max(corners.Select(x => x.y).ToArray());
            var minWidth = Mathf.Min(corners.Select(x => x.x).ToArray());
            var minHeight = Mathf.Min(corners.Select(x => x.y).ToArray());
            var height = maxHeight - minHeight;
            var width = maxWidth - minWidth;
            width *= widthScaler;
            // With both anchors at the centre, sizeDelta equals the size: a 600 by 400 parent with
            // scaler 2/3 gives 400 by 400.
            rectTransform.anchorMin = rectTransform.anchorMax = Vector2.one / 2;
            rectTransform.sizeDelta = new Vector2(width, height);

            return new Vector2(width, height);
        }
    }
}
