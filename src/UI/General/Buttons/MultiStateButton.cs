/*
 * Cycles through a set of sprites, one per state, moving on at each click of the sibling button.
 * It raises StateChanged on every assignment of CurrentState, and the filter and sort buttons
 * react to that.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI.General.Buttons
{
    [RequireComponent(typeof(ButtonWithEvent))]
    public class MultiStateButton : MonoBehaviour
    {
        [SerializeField] private Sprite[] States;
        private int _currentState;
        [FromThis] private ButtonWithEvent button;
        [SerializeField] private Image image;

        private void Awake()
        {
            Resolver.Resolve(this);
            button.JustClicked += OnClicked;
            // This fires StateChanged with 0 right away, so listeners that subscribe later do not
            // receive it.
            CurrentState = 0;
        }

        public int CurrentState
        {
            get { return _currentState; }
            set
            {
                // Out-of-range values are clamped. With 3 sprites, 5 becomes 2 and -1 becomes 0.
                _currentState = Mathf.Clamp(value, 0, States.Length - 1);
                image.sprite = States[_currentState];
                // Fires even when the state did not change.
                FireStateChanged();
            }
        }

        public event Action<MultiStateButton, int> StateChanged;

        protected virtual void FireStateChanged()
        {
            if (StateChanged != null)
                StateChanged(this, _currentState);
        }

        private void OnClicked()
        {
            // Wraps around: with 3 states, clicks go 0, 1, 2, 0.
            if (CurrentState == States.Length - 1)
            {
                CurrentState = 0;
            }
            else
            {
                CurrentState++;
            }
        }
    }
}
