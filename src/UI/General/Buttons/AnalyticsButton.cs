/*
 * Reports every click of the sibling button to the analytics service under ButtonName.
 */
using Services;
using UnityEngine;

namespace UI.General.Buttons
{
    [RequireComponent(typeof(ButtonWithEvent))]
    public class AnalyticsButton : MonoBehaviour
    {
        [FromThis] private ButtonWithEvent button;
        [FromRegistry] private AnalyticsService analytics;
        public string ButtonName;
        
        private void Start()
        {
            Resolver.Resolve(this);
            // Subscribes in Start, after Resolve has filled the button field.
            button.JustClicked += OnJustClicked;
        }

        private void OnJustClicked()
        {
            analytics.TrackButton(ButtonName);
        }
    }
}
