/*
 * While its UI state is active, sends the UI service to a configured target state whenever the
 * button paired with that state is clicked. OnEnter makes one handler per button and state pair
 * and attaches it. OnExit detaches those same handlers.
 */
namespace UI.General.BackButtonHelper
{
  using System;
  using System.Collections.Generic;
  using UI.General.Buttons;
  using UnityEngine;

  public class ButtonNavigateUIStateComponent : UIStateComponent
  {
    /// <summary>
    /// Kept so OnExit can remove the same delegate instances that OnEnter added.
    /// </summary>
    private List<Handler> handlers = new List<Handler>();
    [SerializeField]
    private List<ButtonStatePair> Buttons = new List<ButtonStatePair>();
    [FromRegistry]
    private UIService UI;
    [FromRegistry]
    private PopupManager popupManager;

    public override void OnEnter()
    {
      base.OnEnter();
      // Handlers from an earlier entry were already detached in OnExit, so the list is emptied and
      // built again.
      this.handlers.Clear();
      using (List<ButtonStatePair>.Enumerator enumerator = this.Buttons.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          ButtonStatePair current = enumerator.Current;
          Handler handler = new Handler() { UI = this.UI, targetState = current.TargetState, button = current.Button };
          handler.button.JustClicked += handler.OnClicked;
          this.handlers.Add(handler);
        }
      }
    }

    public override void OnExit()
    {
      using (List<Handler>.Enumerator enumerator = this.handlers.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          Handler current = enumerator.Current;
          current.button.JustClicked -= current.OnClicked;
        }
      }
      base.OnExit();
    }

    private void Start()
    {
      // Registry fields are resolved in Start, so UI must be set before the first OnEnter reads
      // it.
      Resolver.Resolve(this);
    }

    [Serializable]
    private class ButtonStatePair
    {
      public ButtonWithEvent Button;
      public UIState TargetState;
      public Handler Handler;
    }

    /// <summary>
    /// Each handler binds one button to one target state. A pair that lists the same button twice
    /// gets two handlers.
    /// </summary>
    private class Handler
    {
      public UIState targetState;
      public ButtonWithEvent button;
      public UIService UI;

      public void OnClicked()
      {
        this.UI.GoToState(this.targetState);
      }
    }
  }
}
