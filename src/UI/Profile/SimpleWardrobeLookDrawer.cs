/*
 * Rebuilds the look list from wardrobe looks, clearing old buttons and creating one per item
 * showing that item's LookEntity.
 */
using System.Collections.Generic;
using Model;

namespace UI.Profile
{
    using Wardrobe;

    public class SimpleWardrobeLookDrawer : LookDrawer<WardrobeLookView>
    {

        public void Init(IEnumerable<WardrobeLookEntity> items)
        {
            this.RemoveChildren();
            foreach (var item in items)
            {
                var button = this.CreateLookViewButton();
                button.Look = item.GetComponent<LookEntity>();
            }
        }
    }
}
