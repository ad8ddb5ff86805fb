// Stand-in for the Unity engine's built-in components (UnityEngine.Animator, StateMachineBehaviour, AudioSource,
// CanvasGroup): plain components that keep what they were told; there is no animation or sound.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly HashSet<string> triggers = new HashSet<string>();

		// Stand-in-only: the last state Play was asked for, and its normalized time.
		public string PlayedState { get; private set; }
		public float PlayedNormalizedTime { get; private set; }

		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
		public void SetTrigger(string name) => triggers.Add(name);
		public void ResetTrigger(string name) => triggers.Remove(name);

		// Stand-in-only: whether SetTrigger was called for the name and not reset since.
		public bool IsTriggerSet(string name) => triggers.Contains(name);

		public void Play(string stateName) => Play(stateName, -1, 0);

		public void Play(string stateName, int layer, float normalizedTime)
		{
			PlayedState = stateName;
			PlayedNormalizedTime = normalizedTime;
		}
	}

	public struct AnimatorStateInfo
	{
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] bool m_Loop;

		// Stand-in-only: the clips given to PlayOneShot, in order.
		public readonly List<AudioClip> PlayedOneShots = new List<AudioClip>();

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = m_Clip != null;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip) => PlayedOneShots.Add(clip);
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1;
		[SerializeField] bool m_Interactable = true, m_BlocksRaycasts = true, m_IgnoreParentGroups;

		public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
		public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
	}
}
