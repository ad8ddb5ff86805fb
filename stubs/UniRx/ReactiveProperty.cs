// Stand-in for UniRx (UniRx.ReactiveProperty<T>): a subscriber gets the current value at once, then each change; setting an equal value raises nothing.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
	public interface IReadOnlyReactiveProperty<T> : IObservable<T>
	{
		T Value { get; }
	}

	public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
	{
		new T Value { get; set; }
	}

	public class ReactiveProperty<T> : IReactiveProperty<T>
	{
		readonly BehaviorSubject<T> subject = new BehaviorSubject<T>(default(T));

		public T Value
		{
			get { return subject.Value; }
			set
			{
				if (!EqualityComparer<T>.Default.Equals(subject.Value, value))
					subject.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);
	}
}
