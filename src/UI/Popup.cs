/*
 * A popup driven by PopupManager: Show and Close push and pop it on the manager's stack and mirror
 * that in IsShown, while close buttons and Escape close it. Interactable forwards to the UIState
 * on the same object.
 */
namespace UI
{
    using System.Collections.Generic;

    using UI.General.Buttons;
    using UI.MainMenu;

    using UnityEngine;

    using UniRx;

    [RequireComponent(typeof(UIState))]
    public class Popup : UIStateComponent
    {
        [SerializeField]
        private List<ButtonWithEvent> closeButtons;

        [FromRegistry]
        private PopupManager popupManager;

        private UIState uiState;

        public ReactiveProperty<bool> IsShown = new ReactiveProperty<bool>();

        public bool Interactable
        {
            get
            {
                // Reads the field cached in Start, unlike State, so Start or a State call must
                // have run first.
                return this.uiState.Interactable;
            }
            set
            {
                this.uiState.Interactable = value;
            }
        }

        public UIState State
        {
            get
            {
                // Fetches the UIState lazily, so State works before Start.
                if (!this.uiState)
                {
                    this.uiState = this.GetComponent<UIState>();
                }

                return uiState;
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            this.closeButtons.ForEach(x => x.JustClicked += this.OnClicked);
        }

        private void OnClicked()
        {
            this.Close();
        }

        public void Show()
        {
            this.popupManager.Show(this);
            // IsShown changes only through these two methods, not when PopupManager closes popups
            // itself, as in CloseAll.
            this.IsShown.Value = true;
        }

        public void Close()
        {
            // The manager pops whatever popup is on top, not necessarily this one.
            this.popupManager.Close();
            this.IsShown.Value = false;
        }

        public override void OnExit()
        {
            this.closeButtons.ForEach(x => x.JustClicked -= this.OnClicked);
            base.OnExit();
        }

        private void Start()
        {
            this.uiState = this.GetComponent<UIState>();
        }

        private void Update()
        {
            // Each active popup runs this Update; the manager keeps the frame of the Escape press it
            // used, so one press closes one popup: the top one, as its close button does.
            if (Input.GetKeyDown(KeyCode.Escape) && this.popupManager.Count > 0 && this.popupManager.EscapeFrame != Time.frameCount)
            {
                this.popupManager.EscapeFrame = Time.frameCount;
                this.popupManager.Popups.Peek().Close();
            }
        }
    }
}
