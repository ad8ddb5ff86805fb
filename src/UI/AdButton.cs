/*
 * Opens the ad popup when the sibling ButtonWithEvent is clicked, listening only while this
 * component is enabled.
 */
using UnityEngine;

namespace UI
{
    [RequireComponent(typeof(General.Buttons.ButtonWithEvent))]
    public class AdButton : MonoBehaviour
    {
        [FromThis] private General.Buttons.ButtonWithEvent button;
        [SerializeField] private Popup adPopup;

        private void OnEnable()
        {
            // Resolve runs before the button field is used.
            Resolver.Resolve(this);
            button.JustClicked += OnClicked;
        }
        
        private void OnDisable() { button.JustClicked -= OnClicked; }

        private void OnClicked() { adPopup.Show(); }
    }
}
