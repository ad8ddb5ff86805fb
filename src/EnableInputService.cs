/*
 * Keeps a list of MonoBehaviours that block input and shows enableInputObject while at least one
 * is listed. Blocked and UnBlocked fire only when that state flips, and blocking saves the local
 * store first. Update drops destroyed blockers each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services;
using UI.Login;
using UnityEngine;

[Service(typeof(EnableInputService))]
public class EnableInputService : Service
{
	[FromRegistry]
	LocalStoreService localStoreService;

	[SerializeField]
	GameObject enableInputObject;

	public event Action<EnableInputService> UnBlocked;
	public event Action<EnableInputService> Blocked;
	List<MonoBehaviour> blockers = new List<MonoBehaviour>();

	protected virtual void FireUnBlocked()
	{
		var handler = UnBlocked;
		if (handler != null)
		{
			handler(this);
		}
	}

	protected virtual void FireBlocked()
	{
		var handler = Blocked;
		if (handler != null)
		{
			handler(this);
		}
	}

	public void AddBlocker(MonoBehaviour blocker)
	{
		// Duplicates are ignored, so one RemoveBlocker call undoes any number of AddBlocker calls
		// for the same object.
		if (!blockers.Contains(blocker))
		{
			blockers.Add(blocker);
		}
		CheckBlock();
	}

	public void RemoveBlocker(MonoBehaviour blocker)
	{
		if (blockers.Contains(blocker))
		{
			blockers.Remove(blocker);
		}
		CheckBlock();
	}

	void Update()
	{
		for (int i = 0; i < blockers.Count; i++)
		{
			var blocker = blockers[i];
			// Unity's bool test is false for a destroyed object. Such entries are removed, and i--
			// keeps the index on the element that shifted into this slot.
			if (blocker)
			{
				continue;
			}
			blockers.RemoveAt(i);
			CheckBlock();
			i--;
		}
	}

	public bool IsBlocked => blockers.Any();

	void CheckBlock()
	{
		// The previous state comes from activeInHierarchy rather than a field, so it also depends
		// on the object's parents being active.
		bool wasBlocked = enableInputObject.gameObject.activeInHierarchy;
		bool blocked = blockers.Any();

		enableInputObject.SetActive(blocked);
		if (wasBlocked != blocked)
		{
			if (blocked) 
			{
				localStoreService.Save();
				FireBlocked();
			}
			else
			{
				FireUnBlocked();
			}
		}
	}
}
