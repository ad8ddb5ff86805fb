// Stand-in for the Unity engine's UI (UnityEngine.UI): components holding their state (Image, Text, Selectable,
// Button, AspectRatioFitter, Mask) and the LayoutGroup base that the player loop's layout pass drives.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform => transform as RectTransform;
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";

		public virtual string text { get { return m_Text; } set { m_Text = value; } }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }

		// As Unity: a CanvasGroup that is not interactable in this object or a parent disables it; a group that
		// ignores parent groups ends the walk up.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			for (var t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (var group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && !group.interactable)
						return false;
					stop |= group.ignoreParentGroups;
				}
				if (stop)
					break;
			}
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		/// <summary>
		/// The event data is ignored, so any pointer button clicks; Unity's Button answers only the
		/// left button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable())
				m_OnClick.Invoke();
		}
	}

	/// <summary>
	/// Only holds its settings: unlike Unity, it never resizes the RectTransform to the ratio.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode
		{
			None,
			WidthControlsHeight,
			HeightControlsWidth,
			FitInParent,
			EnvelopeParent
		}

		[SerializeField] AspectMode m_AspectMode;
		[SerializeField] float m_AspectRatio = 1;

		public AspectMode aspectMode { get { return m_AspectMode; } set { m_AspectMode = value; } }
		public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }
	}

	/// <summary>
	/// Holds only the flag; nothing is clipped, unlike Unity's Mask.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
		[SerializeField] bool m_ShowMaskGraphic = true;

		public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] protected TextAnchor m_ChildAlignment;
		[NonSerialized] protected DrivenRectTransformTracker m_Tracker;
		readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
		internal int laidOut = -1;

		public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
		protected RectTransform rectTransform => transform as RectTransform;
		protected List<RectTransform> rectChildren => m_RectChildren;

		// Collects the active child RectTransforms, in sibling order.
		public virtual void CalculateLayoutInputHorizontal()
		{
			m_RectChildren.Clear();
			// Unlike Unity, a child whose ILayoutIgnorer has ignoreLayout set is still collected.
			foreach (Transform child in transform)
				if (child is RectTransform rt && child.gameObject.activeInHierarchy)
					m_RectChildren.Add(rt);
		}

		public abstract void CalculateLayoutInputVertical();
		public abstract void SetLayoutHorizontal();
		public abstract void SetLayoutVertical();
	}
}
