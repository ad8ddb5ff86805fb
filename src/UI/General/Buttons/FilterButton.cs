/*
 * Base for album buttons that filter the shown looks. All instances share one static list of
 * predicates, so the filters of different buttons combine. Each subclass swaps its own predicates
 * when its MultiStateButton changes state and then calls Filter. After such a change the drawer's
 * Changed event makes every button reapply its current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Album;
using UI.Wardrobe;
using UnityEngine;

namespace UI.General.Buttons
{
    [RequireComponent(typeof(MultiStateButton))]
    public abstract class FilterButton : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every FilterButton and outlives any single scene object.
        /// </summary>
        protected static List<Func<NamedWardrobeLookView, bool>> filters = new List<Func<NamedWardrobeLookView, bool>>();
        [FromThis] private MultiStateButton button;

        [SerializeField] protected AlbumLookDrawer albumLookDrawer;

        private void Awake()
        {
            Resolver.Resolve(this);
            button.StateChanged += OnFilterChanged;
            // When the drawer reports a change, such as new looks, this button reapplies its
            // current state.
            albumLookDrawer.Changed += x => OnChanged(button, button.CurrentState);
        }

        // A destroyed button's filters leave the shared list, so a rebuilt album shows its looks.
        private void OnDestroy()
        {
            filters.RemoveAll(x => ReferenceEquals(x.Target, this));
        }

        private void OnFilterChanged(MultiStateButton button, int state)
        {
            OnChanged(button, state);
            // Notifies the drawer so the other filter buttons reapply too; this button's own
            // handler runs once more as well.
            albumLookDrawer.FireChanged();
        }

        protected abstract void OnChanged(MultiStateButton button, int state);

        protected void Filter()
        {
            List<NamedWardrobeLookView> all = albumLookDrawer.CurrentLookViews;
            // A look is visible only if every predicate accepts it. An empty list accepts all
            // looks.
            IEnumerable<NamedWardrobeLookView> visible = all.Where(x => filters.All(y => y(x)));
            // Both sequences are lazy and are evaluated when the loops run.
            IEnumerable<NamedWardrobeLookView> invisible = all.Except(visible);

            foreach (var namedWardrobeLookView in visible) namedWardrobeLookView.gameObject.SetActive(true);
            foreach (var namedWardrobeLookView in invisible) namedWardrobeLookView.gameObject.SetActive(false);
        }
    }
}
