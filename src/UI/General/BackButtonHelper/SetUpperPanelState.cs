/*
 * Sets the upper panel's visibility, title, subtitle and icon while its UI state is active, and
 * hides the panel on exit.
 */
namespace UI.General.BackButtonHelper
{
  using Services;
  using UnityEngine;

  public class SetUpperPanelState : UIStateComponent
  {
    [FromRegistry]
    private UpperPanelService upperPanelService;
    public bool Show;
    public bool ShowTitle;
    public string TitleLocalizationKey;
    public string SubTitleLocalizationKey;
    public Sprite IconSprite;

    /// <summary>
    /// Setting Interactable to true pushes the panel settings again through OnEnter. Setting it to
    /// false only updates the base value.
    /// </summary>
    public override bool Interactable
    {
      get
      {
        return base.Interactable;
      }
      set
      {
        base.Interactable = value;
        if (!value)
          return;
        this.OnEnter();
      }
    }

    public override void OnEnter()
    {
      base.OnEnter();
      this.upperPanelService.Show(this.TitleLocalizationKey, this.SubTitleLocalizationKey, this.IconSprite, this.Show, this.ShowTitle);
    }

    public override void OnExit()
    {
      // The panel is hidden before base exit logic runs.
      this.upperPanelService.Show(false);
      base.OnExit();
    }
  }
}
