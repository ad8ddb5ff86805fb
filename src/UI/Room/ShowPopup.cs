/*
 * Opens the linked popup when the button is clicked, but only while this UI state is active: the
 * click handler is attached on enter and detached on exit.
 */
using UI.General.Buttons;
using UnityEngine;

namespace UI.Room
{
    public class ShowPopup : UIStateComponent
    {
        [SerializeField]
        private ButtonWithEvent button;
        [SerializeField]
        private Popup popup;
        
        public override void OnEnter()
        {
            base.OnEnter();
            button.JustClicked += OnClicked;
        }

        private void OnClicked()
        {
            popup.Show();
        }

        public override void OnExit()
        {
            base.OnExit();
            button.JustClicked -= OnClicked;
        }
    }
}
