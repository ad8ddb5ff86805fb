// Stand-in for UniRx.Triggers: trigger components that turn a pointer click or the frame update of an object into a stream; it completes when the object is destroyed.
using System;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
	public static class ObservableTriggerExtensions
	{
		public static IObservable<PointerEventData> OnPointerClickAsObservable(this UIBehaviour component) => GetOrAdd<ObservablePointerClickTrigger>(component).subject;

		public static IObservable<Unit> UpdateAsObservable(this Component component) => GetOrAdd<ObservableUpdateTrigger>(component).subject;

		static T GetOrAdd<T>(Component component) where T : Component
		{
			var trigger = component.gameObject.GetComponent<T>();
			if (trigger == null)
				trigger = component.gameObject.AddComponent<T>();
			return trigger;
		}
	}

	public abstract class ObservableTriggerBase<T> : MonoBehaviour
	{
		internal readonly Subject<T> subject = new Subject<T>();

		void OnDestroy()
		{
			subject.OnCompleted();
		}
	}

	public class ObservablePointerClickTrigger : ObservableTriggerBase<PointerEventData>, IPointerClickHandler
	{
		public void OnPointerClick(PointerEventData eventData)
		{
			subject.OnNext(eventData);
		}
	}

	public class ObservableUpdateTrigger : ObservableTriggerBase<Unit>
	{
		void Update()
		{
			subject.OnNext(Unit.Default);
		}
	}
}
