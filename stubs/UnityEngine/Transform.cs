// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform): the hierarchy with sibling order, local and
// world position (no rotation), and a RectTransform computing its rect from the parent's rect, anchors and size.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[SerializeField] internal Vector3 m_LocalPosition;
		[SerializeField] internal Vector3 m_LocalScale = Vector3.one;
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++)
				yield return children[i];
		}

		public virtual Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 lossyScale => parentTransform == null ? m_LocalScale : Vector3.Scale(parentTransform.lossyScale, m_LocalScale);

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set { localPosition = parentTransform == null ? value : Divide(value - parentTransform.position, parentTransform.lossyScale); }
		}

		static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			if (parent == parentTransform)
				return;
			var go = gameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 oldPosition = position, oldScale = lossyScale;
			Unlink();
			if (parent != null)
				Link(parent, parent.children.Count);
			if (worldPositionStays)
			{
				m_LocalScale = parentTransform == null ? oldScale : Divide(oldScale, parentTransform.lossyScale);
				position = oldPosition;
			}
			EngineLoop.Changed();
			if (wasActive != go.activeInHierarchy)
				go.RefreshTree();
		}

		internal void Link(Transform parent, int index)
		{
			parentTransform = parent;
			parent.children.Insert(index, this);
		}

		internal void Unlink()
		{
			parentTransform?.children.Remove(this);
			parentTransform = null;
		}

		/// <summary>
		/// A root Transform always answers 0 here, unlike Unity, which gives its index among the
		/// scene's root objects.
		/// </summary>
		public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

		/// <summary>
		/// A root Transform is left where it is here, while Unity reorders the scene's root
		/// objects.
		/// </summary>
		public void SetSiblingIndex(int index)
		{
			var parent = parentTransform;
			if (parent == null)
				return;
			Unlink();
			Link(parent, Math.Max(0, Math.Min(index, parent.children.Count)));
			EngineLoop.Changed();
		}

		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField] internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField] internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f), m_SizeDelta = new Vector2(100, 100);
		[SerializeField] internal Vector2 m_AnchoredPosition;

		internal RectTransform()
		{
		}

		public Vector2 anchorMin { get { return m_AnchorMin; } set { Set(ref m_AnchorMin, value); } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { Set(ref m_AnchorMax, value); } }
		public Vector2 pivot { get { return m_Pivot; } set { Set(ref m_Pivot, value); } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { Set(ref m_SizeDelta, value); } }
		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { Set(ref m_AnchoredPosition, value); } }

		static void Set(ref Vector2 field, Vector2 value)
		{
			if (field.x == value.x && field.y == value.y)
				return;
			field = value;
			EngineLoop.Changed();
		}

		// The rectangle in local space: the parent's rect between the anchors plus sizeDelta, placed around the pivot.
		public Rect rect
		{
			get
			{
				var size = m_SizeDelta;
				if (parentTransform is RectTransform p)
				{
					var parentRect = p.rect;
					size += Vector2.Scale(m_AnchorMax - m_AnchorMin, parentRect.size);
				}
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		// The point between the anchors, weighted by the pivot, in the parent's local space.
		Vector2 AnchorReference()
		{
			if (!(parentTransform is RectTransform p))
				return Vector2.zero;
			var r = p.rect;
			return new Vector2(r.x + r.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
				r.y + r.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
		}

		public override Vector3 localPosition
		{
			get
			{
				var p = AnchorReference() + m_AnchoredPosition;
				return new Vector3(p.x, p.y, m_LocalPosition.z);
			}
			set
			{
				m_LocalPosition.z = value.z;
				anchoredPosition = (Vector2)value - AnchorReference();
			}
		}

		public void GetLocalCorners(Vector3[] corners)
		{
			// The array is not checked here, so one shorter than 4 throws, while Unity logs an
			// error and returns.
			var r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin, 0);
			corners[1] = new Vector3(r.xMin, r.yMax, 0);
			corners[2] = new Vector3(r.xMax, r.yMax, 0);
			corners[3] = new Vector3(r.xMax, r.yMin, 0);
		}
	}

	public struct DrivenRectTransformTracker
	{
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
		{
		}

		public void Clear()
		{
		}
	}

	[Flags]
	public enum DrivenTransformProperties
	{
		None = 0,
		AnchoredPositionX = 2,
		AnchoredPositionY = 4,
		AnchorMinX = 256,
		AnchorMinY = 512,
		AnchorMaxX = 1024,
		AnchorMaxY = 2048,
		SizeDeltaX = 4096,
		SizeDeltaY = 8192,
		AnchoredPosition = AnchoredPositionX | AnchoredPositionY,
		AnchorMin = AnchorMinX | AnchorMinY,
		AnchorMax = AnchorMaxX | AnchorMaxY,
		SizeDelta = SizeDeltaX | SizeDeltaY
	}
}
