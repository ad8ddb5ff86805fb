/*
 * Shows a tutorial hint when its UI state is entered and input is next unblocked, provided the
 * tutorial under Key is pending. It shows showIfTutorial, hides hideIfTutorial and starts the
 * matching TutorialAction components; completion tracks analytics and reverses the visibility.
 */
using Services;
using UI;
using UI.General.Buttons;
using UnityEngine;
using System.Collections;
using System.Linq;

public class TutorialArrowUIStateComponent : UIStateComponent
{
	[FromRegistry]private EnableInputService enableInputService;

	[SerializeField] private string Key;
    
	public ShowController[] showIfTutorial;
	public ShowController[] hideIfTutorial;
	[FromRegistry] private AnalyticsService analytics;
	public TutorialAction[] actions;
	public string[] TutorialToCompleteForShow;

	[SerializeField]
	private float delayShow;

	public bool IsTutorial()
	{
		// Pending means every prerequisite key is in PlayerPrefs and this Key is not; an empty
		// prerequisite list counts as all completed.
		var firstTutorialCompleted = TutorialToCompleteForShow.All(PlayerPrefs.HasKey);
		return firstTutorialCompleted && !PlayerPrefs.HasKey(Key);
	}

	public override void OnEnter()
	{
		base.OnEnter();
		this.enableInputService.UnBlocked += Validate;
	}

	private void Validate(EnableInputService fake)
	{
		// Unsubscribing first makes the check run once per OnEnter.
		this.enableInputService.UnBlocked -= Validate;

		var isTutorial = IsTutorial();

		// Only another such component on the same object with a lower Priority can hold this one
		// back, and only while its own tutorial is pending.
		var otherList = GetComponents<TutorialArrowUIStateComponent>().Where(x => x != this && x.Priority < this.Priority);

		if (isTutorial && otherList.All(x => !x.IsTutorial()))
		{
			// Under 0.1 seconds the hint shows at once; otherwise both object groups are requested
			// hidden until ShowAfter shows the hint.
			if (delayShow < 0.1f)
			{
				CheckTutorial(true);			
			}
			else
			{
				ShowNotTutorialGameObjects(true);
				ShowTutorialGameObjects(false);
				StartCoroutine(ShowAfter(delayShow));
			}

			// Only actions that accept Key are kept and subscribed.
			this.actions = GetComponents<TutorialAction>()
				.Where(x => x.Init(Key))
				.ToArray();

			foreach (var action in this.actions)
			{
				action.Completed += this.OnCompleted;
			}

			if (!this.actions.Any())
			{
				Debug.LogWarningFormat("No action for completion for {0}", this.Key);
			}
		}
		else
		{
			CheckTutorial(false);
		}
		
	}

	IEnumerator ShowAfter(float time)
	{
		yield return new WaitForSeconds(time);
		CheckTutorial(true);
	}

	public void CheckTutorial(bool isTutorial)
	{
		ShowNotTutorialGameObjects(isTutorial);
		ShowTutorialGameObjects(isTutorial);
	}

	private void ShowNotTutorialGameObjects(bool isTutorial)
	{
		foreach (var objs in this.hideIfTutorial)
		{
			if (objs)
			{
				objs.Request(this, !isTutorial);
			}
			else
			{
				Debug.LogWarningFormat("GameObject is null in hideIfTutorial in {0}", Key);
			}
		}
	}

	private void ShowTutorialGameObjects(bool isTutorial)
	{
		foreach (var objs in this.showIfTutorial)
		{
			objs.Request(this, isTutorial);
		}
	}

	private void OnCompleted()
	{
		analytics.TrackTutorial(Key);
		CheckTutorial(false);
	}

	public override void OnExit()
	{
		base.OnExit();
		this.enableInputService.UnBlocked -= Validate;
		this.actions.ForEach(x => x.Reset());
	}
}
