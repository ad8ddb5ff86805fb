// Stand-in for UniRx's main-thread scheduler: runs due work on the engine stand-in's player loop (EngineLoop.Updated), timed by Time.time and Time.frameCount.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
	internal sealed class EngineScheduler : IScheduler
	{
		public static readonly EngineScheduler Instance = new EngineScheduler();
		static readonly DateTimeOffset epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

		readonly List<Item> items = new List<Item>();
		// Like UniRx's dispatcher object: EngineLoop.Reset destroys it (and clears Updated), which tells that work queued before belongs to an earlier run.
		GameObject dispatcher;

		// Time.time rounded to microseconds, so that 5 steps of 0.02 make 0.1 s.
		static long NowTicks => (long)Math.Round(Time.time * 1e6) * 10;

		public DateTimeOffset Now => epoch.AddTicks(NowTicks);

		public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
		{
			return Add(NowTicks, 0, () => action(this, state));
		}

		public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			return Add(NowTicks + dueTime.Ticks, 0, () => action(this, state));
		}

		public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			return Add((dueTime - epoch).Ticks, 0, () => action(this, state));
		}

		// Runs the action in the player loop of the frame `frames` frames after the current one.
		public IDisposable AfterFrames(int frames, Action action)
		{
			return Add(long.MinValue, Time.frameCount + frames, () => { action(); return null; });
		}

		Item Add(long ticks, int frame, Func<IDisposable> action)
		{
			if (!dispatcher)
			{
				items.Clear();
				dispatcher = new GameObject("MainThreadDispatcher");
				EngineLoop.Updated -= Run;
				EngineLoop.Updated += Run;
			}
			var item = new Item { ticks = ticks, frame = frame, action = action };
			items.Add(item);
			return item;
		}

		void Run()
		{
			while (true)
			{
				Item next = null;
				foreach (var item in items)
				{
					if (item.ticks <= NowTicks && item.frame <= Time.frameCount && (next == null || item.ticks < next.ticks))
						next = item;
				}
				if (next == null)
					return;
				items.Remove(next);
				try
				{
					next.result = next.action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		sealed class Item : IDisposable
		{
			public long ticks;
			public int frame;
			public Func<IDisposable> action;
			public IDisposable result;

			public void Dispose()
			{
				Instance.items.Remove(this);
				result?.Dispose();
			}
		}
	}
}
