/*
 * While the popup's state is active, clicking the like button opens a fixed URL through the
 * platform; subscribing in OnEnter and unsubscribing in OnExit keeps one handler per visit.
 */
using UI.General.Buttons;
using UnityEngine;

namespace UI.AppLikeUI
{
    [RequireComponent(typeof(Popup)), DisallowMultipleComponent]
    public class AppLikePopup : UIStateComponent
    {
        [SerializeField] private ButtonWithEvent likeButton;

        public override void OnEnter()
        {
            base.OnEnter();
            likeButton.JustClicked += OnLikeClick;
        }

        public override void OnExit()
        {
            base.OnExit();
            likeButton.JustClicked -= OnLikeClick;
        }

        private void OnLikeClick()
        {
            var url = string.Empty;
            url = @"market://details?id=com.example.app/";
            Application.OpenURL(url);
        }
    }
}
