/*
 * Completes a tutorial step when any of the serialized buttons is clicked, subscribing to each
 * non-null button's JustClicked in OnInit and removing those handlers in OnReset.
 */
using UI.General.Buttons;
using UnityEngine;

public class ButtonClickedTutorialAction : TutorialAction
{
	[SerializeField] private ButtonWithEvent[] buttons;

	protected override void OnInit()
	{
		foreach (var button in buttons)
		{
			if (button)
			{
				button.JustClicked += OnClicked;
			}
			else
			{
				Debug.Log("Button is null in "+name);
			}
		}
	}

	protected override void OnReset()
	{
		foreach (var button in buttons)
		{
			if (button)
			{
				button.JustClicked -= OnClicked;
			}
		}
	}

	private void OnClicked()
	{
		SaveComplete();
		FireCompleted();
	}
}
