/*
 * Completes a tutorial step Delay seconds after OnInit through a coroutine; OnReset stops it, so a
 * reset before then completes nothing.
 */
using System.Collections;
using UnityEngine;

public class DelayedTutorialAction : TutorialAction
{
	public float Delay = 5;

	protected override void OnReset()
	{
		this.StopAllCoroutines();
	}

	protected override void OnInit()
	{
		StartCoroutine(DelayAction());
	}

	private IEnumerator DelayAction()
	{
		yield return new WaitForSeconds(Delay);
		SaveComplete();
		FireCompleted();
	}
}
