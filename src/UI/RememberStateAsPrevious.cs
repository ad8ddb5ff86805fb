/*
 * Adds its own UI state to the back button service each time that state is entered, so back
 * navigation can return to it.
 */
using Services;
using UnityEngine;

namespace UI
{
  /// <summary>
  /// Only one per GameObject, so each entry adds the state once.
  /// </summary>
  [DisallowMultipleComponent]
  public class RememberStateAsPrevious : UIStateComponent
  {
    [FromThis]
    private UIState state;
    [FromRegistry]
    private BackButtonService backButtonService;

    public override void OnEnter()
    {
      // The state is added before base entry logic runs.
      this.backButtonService.AddState(this.state);
      base.OnEnter();
    }

    public override void OnExit()
    {
      base.OnExit();
    }
  }
}
