/*
 * Keeps a stack of open popups: Show pushes one, makes the popup below or the current screen
 * non-interactive and enters its UIState; Close pops the top and restores interaction beneath it.
 * Awake prepares all child popup states in advance.
 */
namespace UI
{
    using System.Collections.Generic;
    using System.Linq;

    using UI.General.Buttons;

    using UnityEngine;

    using Debug = UnityEngine.Debug;

    [Service(typeof(PopupManager))]
    public class PopupManager : Service
    {
        [FromRegistry]
        private UIService UI;

        [FromChildren]
        private UIState[] states = new UIState[0];

        public Stack<Popup> Popups = new Stack<Popup>();

        public int EscapeFrame;

        public int Count
        {
            get
            {
                return this.Popups.Count;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Inactive children are included, and each is deactivated so no popup is visible until
            // shown.
            this.states = this.GetComponentsInChildren<UIState>(true);

            foreach (var state in this.states)
            {
                state.gameObject.SetActive(false);

                // Null component entries are skipped; services are force-resolved, then every
                // component gets its registry fields resolved.
                var mbs = state.gameObject.GetComponents<MonoBehaviour>();
                foreach (var mb in mbs)
                {
                    if (mb == null)
                    {
                        continue;
                    }
                    var asService = mb as Service;
                    if (asService != null)
                    {
                        asService.ForceResolve();
                    }

                    Resolver.Resolve(mb);
                }
            }
        }

        public void Show(Popup popup)
        {
            if (popup == null)
            {
                return;
            }

            // A popup already anywhere in the stack is refused, so the stack never holds
            // duplicates.
            var alreadyOpened = this.Popups.Any(x => x == popup);
            if (alreadyOpened)
            {
                Debug.LogWarning("You already opened this popup - it's not allowed: " + popup.name);
                return;
            }

            if (this.Popups.Count != 0)
            {
                //prev

                var prevPopup = this.Popups.Peek();
                if (prevPopup)
                {
                    prevPopup.Interactable = false;
                }
            }

            this.Popups.Push(popup);

            // While any popup is open the underlying screen stays non-interactive.
            if (this.UI.CurrentState)
            {
                this.UI.CurrentState.Interactable = false;
            }

            //current
            popup.gameObject.SetActive(true);
            // Entering the UIState also makes its components interactable and runs their OnEnter.
            popup.State.OnEnter();
        }

        public void Close()
        {
            if (this.Popups.Count == 0)
            {
                return;
            }

            var current = this.Popups.Pop();
            // A destroyed popup is popped and nothing else is done.
            if (current == null)
            {
                return;
            }

            current.State.OnExit();
            current.gameObject.SetActive(false);

            // With popups left only the new top becomes interactable; the screen waits until the
            // stack is empty.
            if (this.Popups.Count != 0)
            {
                var prev = this.Popups.Peek();
                if (prev)
                {
                    prev.Interactable = true;
                }
            }
            else if (this.UI.CurrentState)
            {
                this.UI.CurrentState.Interactable = true;
            }
        }

        public void CloseAll()
        {
            var i = 0;
            while (Popups.Any())
            {
                this.Close();

                i++;
                // At most 11 popups close: after the eleventh Close, i is 11, so the remaining
                // count is logged and the loop stops.
                if (i > 10)
                {
                    Debug.LogWarningFormat("Can't close all - more then 10 popups. Left: {0}", this.Popups.Count);
                    return;
                }
            }
        }
    }
}
