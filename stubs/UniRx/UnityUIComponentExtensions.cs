// Stand-in for UniRx (UniRx.UnityUIComponentExtensions): a Button's clicks as a stream, over Button.onClick.
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static class UnityUIComponentExtensions
	{
		public static IObservable<Unit> OnClickAsObservable(this Button button)
		{
			return Rx.Create<Unit>(observer =>
			{
				UnityAction onClick = () => observer.OnNext(Unit.Default);
				button.onClick.AddListener(onClick);
				return Disposable.Create(() => button.onClick.RemoveListener(onClick));
			});
		}
	}
}
