/*
 * Opens the settings popup through PopupManager when the settings button is clicked, listening
 * only while its UI state is active, so repeated entries add no duplicate handlers.
 */
namespace UI.MainMenu
{
    using UI.General.Buttons;
    using UnityEngine;

    public class ShowSettingsPopupComponent : UIStateComponent
    {
        [FromRegistry]
        private PopupManager popupManager;
        [SerializeField]
        private ButtonWithEvent settingsButton;
        [SerializeField]
        private Popup settingsPopup;

        public override void OnEnter()
        {
            base.OnEnter();
            this.settingsButton.JustClicked += this.OnClicked;
        }

        public override void OnExit()
        {
            base.OnExit();
            this.settingsButton.JustClicked -= this.OnClicked;
        }

        private void OnClicked()
        {
            this.popupManager.Show(this.settingsPopup);
        }
    }
}
