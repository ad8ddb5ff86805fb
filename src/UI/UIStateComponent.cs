namespace UI
{
    using UnityEngine;

    /// <summary>
    /// Base class for states for logic on active state
    /// </summary>
    public abstract class UIStateComponent : MonoBehaviour
    {
        public int Priority;

        public bool Activated { get; private set; }

        //Custom components works with interactable only in Custom code, ignoring UIState logic
        public virtual bool Interactable { get; set; }

        public virtual void OnEnter()
        {
            // Resolved on every enter, which covers components added or injected after Awake.
            Resolver.Resolve(this);
            this.Activated = true;
        }

        public virtual void OnExit()
        {
            this.Activated = false;
        }
        protected virtual void Awake()
        {
            Resolver.Resolve(this);
        }

        //comparator by priority
        public static int Sort(UIStateComponent x, UIStateComponent y)
        {
            // Ascending: a lower Priority sorts first.
            return x.Priority.CompareTo(y.Priority);
        }
    }
}
