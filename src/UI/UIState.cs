/*
 * A screen or popup state that collects its UIStateComponents in Awake, sorted by Priority, and
 * passes enter, exit and interactability to all of them while toggling its GameObject and
 * CanvasGroup.
 */
namespace UI
{
    using System.Collections.Generic;

    using Services;

    using UnityEngine;

    using Utilities;

    [DisallowMultipleComponent, RequireComponent(typeof(CanvasGroup))]
    public sealed class UIState : MonoBehaviour
    {
        [FromThis]
        private CanvasGroup canvasGroup;
        
        [FromRegistry]
        private UIService uiService;

        [InspectedProperty]
        private List<UIStateComponent> states = new List<UIStateComponent>();

        public bool Interactable
        {
            get
            {
                return this.canvasGroup.interactable;
            }
            set
            {
                this.canvasGroup.interactable = value;
                // Every component gets the same value; components overriding Interactable decide
                // what it means.
                foreach (var state in this.states)
                {
                    state.Interactable = value;
                }
            }
        }

        public void OnEnter()
        {
            this.gameObject.SetActive(true);
            this.Interactable = true;
            // Components enter in ascending Priority after the object is active and interactable;
            // OnExit runs them in the same order before deactivating.
            foreach (var state in this.states)
            {
                state.OnEnter();
            }
        }

        public void OnExit()
        {
            foreach (var state in this.states)
            {
                state.OnExit();
            }
            this.gameObject.SetActive(false);
        }

        private void GrabStateComponents()
        {
            var customComponents = this.GetComponents<UIStateComponent>();
            foreach (var component in customComponents)
            {
                this.AddStateComponent(component);
            }

            // Lower Priority comes first, so 2, 0, 1 become 0, 1, 2; equal priorities may end in
            // any order.
            this.states.Sort(UIStateComponent.Sort);
        }

        private void Awake()
        {
            Resolver.Resolve(this);
            this.GrabStateComponents();
        }

        private void AddStateComponent(UIStateComponent component)
        {
            if (!this.states.Contains(component))
            {
                this.states.Add(component);
            }
        }

        [ExecuteMethod]
        public void GoToState()
        {
            // Resolving again lets this reach uiService even before Awake has run.
            Resolver.Resolve(this);
            this.uiService.GoToState(this);
        }
    }
}
