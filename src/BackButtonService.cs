using System.Collections.Generic;
using UI;

/// <summary>
/// Keeps the screens entered, so the back button returns to the one before the current.
/// </summary>
[Service(typeof(BackButtonService))]
public class BackButtonService : Service
{
	[FromRegistry]
	private UIService ui;

	private readonly List<UIState> states = new List<UIState>();

	/// <summary>
	/// A screen already in the history cuts it back to that screen, so going back never loops.
	/// </summary>
	public void AddState(UIState state)
	{
		var index = states.IndexOf(state);
		if (index >= 0)
			states.RemoveRange(index, states.Count - index);
		states.Add(state);
	}

	/// <summary>
	/// From a screen that is not in the history, goes to the last screen recorded.
	/// </summary>
	public void GoToPreviousState()
	{
		var index = states.Count - 1;
		if (index >= 0 && states[index] == ui.CurrentState)
			index--;
		if (index >= 0)
			ui.GoToState(states[index]);
	}
}
