// Stand-in for UniRx (UniRx.Disposable, DisposableExtensions, CompositeDisposable, ICancelable).
using System;
using System.Collections;
using System.Collections.Generic;
using RxDisposable = System.Reactive.Disposables.Disposable;

namespace UniRx
{
	public interface ICancelable : IDisposable
	{
		bool IsDisposed { get; }
	}

	public static class Disposable
	{
		public static readonly IDisposable Empty = RxDisposable.Empty;

		public static IDisposable Create(Action dispose) => RxDisposable.Create(dispose);
	}

	public static class DisposableExtensions
	{
		/// <summary>
		/// UniRx also has AddTo overloads for a GameObject or Component, which dispose when that
		/// object is destroyed; only this one exists here.
		/// </summary>
		public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
		{
			container.Add(disposable);
			return disposable;
		}
	}

	// Clear and Remove dispose what they take out; after Dispose, anything added is disposed at once.
	public sealed class CompositeDisposable : ICollection<IDisposable>, ICancelable
	{
		/// <summary>
		/// Unlike UniRx's, no lock guards this list.
		/// </summary>
		readonly List<IDisposable> items = new List<IDisposable>();

		public bool IsDisposed { get; private set; }
		public int Count => items.Count;
		public bool IsReadOnly => false;

		public void Add(IDisposable item)
		{
			if (IsDisposed)
				item.Dispose();
			else
				items.Add(item);
		}

		public bool Remove(IDisposable item)
		{
			if (!items.Remove(item))
				return false;
			item.Dispose();
			return true;
		}

		public void Clear()
		{
			var taken = items.ToArray();
			items.Clear();
			foreach (var item in taken)
				item.Dispose();
		}

		public void Dispose()
		{
			IsDisposed = true;
			Clear();
		}

		public bool Contains(IDisposable item) => items.Contains(item);
		public void CopyTo(IDisposable[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
		public IEnumerator<IDisposable> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
