/*
 * Album filter with two states: state 0 shows all looks, state 1 only the player's own looks.
 */
using UI.Album;
using UI.Wardrobe;

namespace UI.General.Buttons
{
    public class FilterAlbumButton : FilterButton
    {
        protected override void OnChanged(MultiStateButton button, int state)
        {
            // Delegates compare by target and method, so this removes the predicates this button
            // added earlier before one is added again.
            filters.Remove(All);
            filters.Remove(OnlyPlayer);
            
            switch (state)
            {
                case 0: filters.Add(All); break;
                case 1: filters.Add(OnlyPlayer); break;
            }

            Filter();
        }

        private bool OnlyPlayer(NamedWardrobeLookView x) { return x.IsPlayerLook; }

        private bool All(NamedWardrobeLookView x) { return true; }
    }
}
