// Stand-in for the Unity engine's player loop (UnityEngine.Time, Input, coroutines): EngineLoop is stand-in-only,
// the host and tests step it one frame at a time with a fixed time step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public static float TimeStep = 0.02f;
		public static event Action Updated;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static double now;
		internal static int frame, changes;

		internal static void Changed() => changes++;

		public static void Step()
		{
			frame++;
			now += TimeStep;
			Input.BeginFrame();
			for (int i = 0; i < behaviours.Count; i++)
			{
				var b = behaviours[i];
				if (!b.started && b.isOn && !b.m_Destroyed)
				{
					b.started = true;
					b.Send("Start");
				}
			}
			for (int i = 0, count = behaviours.Count; i < count; i++)
			{
				var b = behaviours[i];
				if (b.started && b.isOn && !b.m_Destroyed)
					b.Send("Update");
			}
			for (int i = 0, count = coroutines.Count; i < count; i++)
			{
				var c = coroutines[i];
				if (!c.done && c.Ready)
					c.Advance();
			}
			coroutines.RemoveAll(c => c.done);
			foreach (Action handler in Updated?.GetInvocationList() ?? new Delegate[0])
			{
				try
				{
					handler();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			foreach (var group in behaviours.OfType<LayoutGroup>().ToList())
				if (group.isOn && !group.m_Destroyed && group.laidOut != changes)
				{
					try
					{
						group.CalculateLayoutInputHorizontal();
						group.SetLayoutHorizontal();
						group.CalculateLayoutInputVertical();
						group.SetLayoutVertical();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					group.laidOut = changes;
				}
			while (pendingDestroy.Count > 0)
			{
				var o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				Object.DestroyImmediate(o);
			}
			behaviours.RemoveAll(b => b.m_Destroyed);
			objects.RemoveAll(o => o.m_Destroyed);
			Input.EndFrame();
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
				Step();
		}

		public static void RunSeconds(float seconds)
		{
			var end = now + seconds - 1e-6;
			while (now < end)
				Step();
		}

		public static void Quit()
		{
			foreach (var b in behaviours.ToList())
				if (!b.m_Destroyed && b.awoken)
					b.Send("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// Stand-in-only, for tests: destroys every live object at once and starts the clock again.
		public static void Reset()
		{
			foreach (var go in objects.ToList())
				if (go.transform.parent == null)
					go.DestroyNow();
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			Input.EndFrame();
			Input.BeginFrame();
			Input.EndFrame();
			Updated = null;
			now = 0;
			frame = 0;
			Application.OpenedUrls.Clear();
			Application.ExternalCalls.Clear();
			Application.QuitRequested = false;
			Application.LoadedLevel = null;
			Gizmos.DrawnLines.Clear();
		}
	}

	public static class Time
	{
		/// <summary>
		/// deltaTime is the fixed TimeStep on every frame here, unlike Unity, where it is the
		/// measured length of the last frame.
		/// </summary>
		public static float deltaTime => EngineLoop.TimeStep;
		public static float time => (float)EngineLoop.now;
		public static int frameCount => EngineLoop.frame;
	}

	public static class Input
	{
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();
		static HashSet<int> buttons = new HashSet<int>(), nextButtons = new HashSet<int>();

		/// <summary>
		/// Only presses made through PressKey and PressMouseButton are seen, on the next frame;
		/// Unity reads the real keyboard and mouse.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		public static bool GetMouseButtonDown(int button) => buttons.Contains(button);

		// Stand-in-only: the key or button counts as pressed during the next frame only.
		public static void PressKey(KeyCode key) => nextKeys.Add(key);
		public static void PressMouseButton(int button) => nextButtons.Add(button);

		internal static void BeginFrame()
		{
			(keys, nextKeys) = (nextKeys, keys);
			(buttons, nextButtons) = (nextButtons, buttons);
		}

		internal static void EndFrame()
		{
			keys.Clear();
			buttons.Clear();
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// The operation is always done with progress 1, so a coroutine that yields one resumes on
		/// the next frame; Unity reports the real state of the operation.
		/// </summary>
		public bool isDone => true;
		public float progress => 1;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		Coroutine waiter;
		object wait;
		int waitFrame;
		double until;

		internal Coroutine()
		{
		}

		internal bool Ready => wait is Coroutine c ? c.done : Time.frameCount > waitFrame && (!(wait is WaitForSeconds) || EngineLoop.now >= until - 1e-6);

		internal void Advance()
		{
			try
			{
				if (!routine.MoveNext())
				{
					done = true;
					if (waiter != null && !waiter.done && waiter.wait == this)
						waiter.Advance();
					return;
				}
			}
			catch (Exception e)
			{
				done = true;
				Debug.LogException(e);
				return;
			}
			wait = routine.Current;
			waitFrame = Time.frameCount;
			if (wait is WaitForSeconds w)
				until = EngineLoop.now + w.seconds;
			else if (wait is IEnumerator nested)
				wait = owner.StartCoroutine(nested);
			if (wait is Coroutine c)
				c.waiter = this;
		}
	}
}
