/*
 * Base for tutorial steps: Init starts a step under one of its PossibleKeys, SaveComplete records
 * that key in PlayerPrefs, and Completed tells listeners.
 */
using System;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(TutorialArrowUIStateComponent))]
public abstract class TutorialAction : MonoBehaviour
{
	private string Key;
	public string[] PossibleKeys;
	public event Action Completed;

	protected virtual void FireCompleted()
	{
		if (Completed != null)
		{
			Completed();
		}
	}

	public bool Init(string key)
	{
		// A key not in the list leaves the step unstarted, and callers filter on the false result.
		if (!PossibleKeys.Contains(key))
		{
			return false;
		}
		this.Key = key;
		OnInit();
		return true;
	}

	public void Reset()
	{
		Completed = null;
		OnReset();
	}

	public void SaveComplete()
	{
		PlayerPrefs.SetString(this.Key, "Completed");
		PlayerPrefs.Save();
	}

	protected abstract void OnReset();
	protected abstract void OnInit();
}
