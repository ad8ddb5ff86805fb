// Stand-in for UniRx (UniRx.Observable): the factories and operators the game calls, handed on to System.Reactive; time and frame operators run on the player loop.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public enum FrameCountType
	{
		Update,
		FixedUpdate,
		EndOfFrame
	}

	public static class Observable
	{
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
		public static IObservable<T> Empty<T>() => Rx.Empty<T>();
		public static IObservable<T> Empty<T>(T witness) => Rx.Empty<T>();
		public static IObservable<T> Return<T>(T value) => Rx.Return(value);
		public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error);
		public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) => Rx.ToObservable(source);
		public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);
		public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) => Rx.Merge(sources);
		public static IObservable<TResult> Zip<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) => Rx.Zip(left, right, selector);
		public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) => Rx.Select(source, selector);
		public static IObservable<TResult> SelectMany<T, TCollection, TResult>(this IObservable<T> source, Func<T, IObservable<TCollection>> collectionSelector, Func<T, TCollection, TResult> resultSelector) => Rx.SelectMany(source, collectionSelector, resultSelector);
		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
		public static IObservable<T> First<T>(this IObservable<T> source) => Rx.FirstAsync(source);
		public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
		public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);

		public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, EngineScheduler.Instance);
		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Delay(source, dueTime, EngineScheduler.Instance);
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Timeout(source, dueTime, EngineScheduler.Instance);

		// Passes each value and the completion on frameCount frames later; an error at once.
		public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			// frameCountType is ignored: every delay counts frames of the player loop, whereas
			// UniRx waits for FixedUpdate or the end of the frame when those types are asked for.
			return Rx.Create<T>(observer =>
			{
				var disposables = new CompositeDisposable();
				disposables.Add(ObservableExtensions.Subscribe(source,
					x => disposables.Add(EngineScheduler.Instance.AfterFrames(frameCount, () => observer.OnNext(x))),
					observer.OnError,
					() => disposables.Add(EngineScheduler.Instance.AfterFrames(frameCount, observer.OnCompleted))));
				return disposables;
			});
		}
	}
}
