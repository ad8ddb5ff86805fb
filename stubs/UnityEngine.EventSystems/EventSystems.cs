// Stand-in for the Unity engine's event system (UnityEngine.EventSystems): click handlers, event data, and the
// stand-in-only ExecuteEvents.Click that delivers a pointer click as the event system does.
using System;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public abstract class AbstractEventData
	{
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public static class ExecuteEvents
	{
		// Stand-in-only: from target up through its parents, the first active object with enabled click handlers gets
		// OnPointerClick on each of them (an exception is logged, as the engine does). Returns whether any was called.
		public static bool Click(GameObject target)
		{
			if (target == null || !target.activeInHierarchy)
				return false;
			for (var t = target.transform; t != null; t = t.parent)
			{
				var handlers = t.GetComponents<IPointerClickHandler>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
				if (handlers.Count == 0)
					continue;
				var data = new PointerEventData(EventSystem.current);
				foreach (var handler in handlers)
				{
					try
					{
						handler.OnPointerClick(data);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
				return true;
			}
			return false;
		}
	}
}
