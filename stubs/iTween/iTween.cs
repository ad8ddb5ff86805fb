// Stand-in for the iTween animation library (iTween): a tween is a component on the moved object that eases its position
// to the target over the given time, frame by frame, then calls back.
using System;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInOutQuad
	}

	Vector3 from;
	Vector3 to;
	float time;
	float elapsed;
	Action onComplete;
	bool stopped;

	public static void MoveTo(GameObject target, Vector3 position, float time, EaseType easeType, Action onComplete)
	{
		var tween = target.AddComponent<iTween>();
		tween.from = target.transform.position;
		tween.to = position;
		tween.time = time;
		tween.onComplete = onComplete;
	}

	public static void Stop(GameObject target, bool includeChildren)
	{
		foreach (var tween in includeChildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>())
		{
			tween.stopped = true;
			Destroy(tween);
		}
	}

	void Update()
	{
		if (stopped)
			return;
		elapsed += Time.deltaTime;
		float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1;
		// easeInOutQuad: speeds up over the first half, slows down over the second.
		float k = t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
		transform.position = from + (to - from) * k;
		if (t < 1)
			return;
		stopped = true;
		Destroy(this);
		onComplete?.Invoke();
	}
}
