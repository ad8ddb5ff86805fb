/*
 * Sends the back service to the previous state when its button is clicked or Escape is pressed.
 * The click handler is attached only between OnEnter and OnExit.
 */
using Services;
using UI.General.Buttons;
using UnityEngine;

namespace UI
{
  public class BackButtonUIStateComponent : UIStateComponent
  {
    [SerializeField]
    private ButtonWithEvent button;
    [FromRegistry]
    private BackButtonService backButtonService;
    [FromRegistry]
    private PopupManager popupManager;

    public override void OnEnter()
    {
      base.OnEnter();
      // The handler is removed in OnExit, so entering again does not attach it twice.
      this.button.JustClicked += this.OnClicked;
    }

    public override void OnExit()
    {
      this.button.JustClicked -= this.OnClicked;
      base.OnExit();
    }

    private void OnClicked()
    {
      this.backButtonService.GoToPreviousState();
    }

    /// <summary>
    /// Update runs every frame, so Escape is checked every frame and not only between OnEnter and
    /// OnExit.
    /// </summary>
    private void Update()
    {
      // Escape is ignored while any popup is open, or when it closed a popup this frame.
      if (!Input.GetKeyDown(KeyCode.Escape) || this.popupManager.Count != 0 || this.popupManager.EscapeFrame == Time.frameCount)
        return;
      this.backButtonService.GoToPreviousState();
    }
  }
}
