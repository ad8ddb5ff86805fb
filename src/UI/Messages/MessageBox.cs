/*
 * A message box component: Init sets the title and description and clears Accepted listeners, and
 * while the state is active any accept button raises Accepted.
 */
namespace UI.Messages
{
    using System;
    using System.Collections.Generic;
    using UI.General.Buttons;
    using UnityEngine;
    using UnityEngine.UI;

    public class MessageBox : UIStateComponent
    {
        [SerializeField]
        private List<ButtonWithEvent> AcceptButtons;

        [SerializeField]
        private Text Description;

        [SerializeField]
        private Text Title;

        public event Action Accepted;

        private void FireAccepted()
        {
            if (this.Accepted != null)
            {
                this.Accepted();
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            this.AcceptButtons.ForEach(button => button.JustClicked += this.FireAccepted);
        }

        public override void OnExit()
        {
            this.AcceptButtons.ForEach(button => button.JustClicked -= this.FireAccepted);
            base.OnExit();
        }

        public void Init(string title, string description)
        {
            // Each Init starts a fresh message, so listeners must subscribe after this call.
            Accepted = null;
            Title.text = title;
            Description.text = description;

            var rt = Description.transform as RectTransform;
            if (rt != null)
            {
                // This overload recentres the description pivot to (0.5, 0.5); the other overload
                // then replaces it with the given pivot.
                rt.pivot = Vector2.one/2;
            }
        }

        public void Init(string title, string description,Vector2 pivot  )
        {
            Init(title,description);
            var rt = Description.transform as RectTransform;
            if (rt != null)
            {
                rt.pivot = pivot;
            }
        }
    }
}
