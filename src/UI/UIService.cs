/*
 * Switches between top-level UI screens: Awake hides every child UIState, Start enters firstState
 * a frame later, and GoToState exits the current screen, enters the new one and reports the move.
 * Input stays blocked from each switch until 0.3 seconds later, when unused assets are also
 * unloaded.
 */
#region Using Directives

using System;
using Protocol;
using Services;
using UniRx;
using UnityEngine;
#endregion

namespace UI
{
    [Service(typeof(UIService))]
    public class UIService : Service
    {
        [FromRegistry]
        private AnalyticsService analyticsService;

        [SerializeField]
        public UIState firstState;

        [FromRegistry]
        private EnableInputService enableInputService;

        [FromChildren]
        private UIState[] states = new UIState[0];

        [InspectedProperty]
        public UIState CurrentState { get; private set; }

        [InspectedProperty]
        public UIState PreviousState { get; private set; }

        [InspectedProperty]
        public System.Collections.Generic.IEnumerable<UIState> States
        {
            get
            {
                return this.states;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Inactive children are included so every screen starts hidden.
            this.states = this.GetComponentsInChildren<UIState>(true);
            foreach (var state in this.states)
            {
                state.gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            // The empty observable only completes, one frame later, so the completion handler
            // makes the first switch.
            Observable.Empty<Unit>().DelayFrame(1).Subscribe(
                _ =>
                    {
                        
                    }, () =>
                    {
                        this.GoToState(this.firstState);
                    });
        }

        private void OnCriticalError(RequestError error)
        {
            this.GoToState(this.firstState);
        }

        public void GoToState(UIState newState)
        {
            if (newState == null)
            {
                Debug.LogWarning("State not found");
                return;
            }

            var prevScreen = this.CurrentState;
            this.enableInputService.AddBlocker(this);
            if (this.CurrentState)
            {
                this.CurrentState.gameObject.SetActive(false);
                this.CurrentState.OnExit();
            }

            // PreviousState holds the screen just left, null on the first switch.
            this.PreviousState = this.CurrentState;
            this.CurrentState = newState;

            if (this.CurrentState)
            {
                this.CurrentState.gameObject.SetActive(true);
                this.CurrentState.OnEnter();
                this.CurrentState.Interactable = true;
            }

            // The first switch is reported as coming from NoScreen.
            analyticsService.TrackScreenNavigation(prevScreen != null ? prevScreen.name : "NoScreen", newState.name);

            // Only completion matters here; the empty OnNext and OnError handlers do nothing.
            Observable.Empty<Unit>().Delay(TimeSpan.FromSeconds(0.3f)).Subscribe(
                x =>
                {
                },
                e =>
                {
                }, () =>
                {
                    Resources.UnloadUnusedAssets();
                    this.enableInputService.RemoveBlocker(this);
                });
        }
    }
}
