/*
 * Reorders the album's look views by publish date (state 0) or by likes (state 1), newest or most
 * liked first. It then moves the views' transforms to match and asks the root's layout group to
 * recompute. It reuses the FilterButton wiring but does not touch the shared predicates.
 */
using UI.Album;
using UI.Wardrobe;
using UnityEngine.UI;

namespace UI.General.Buttons
{
    public class SortDateLike : FilterButton
    {
        protected override void OnChanged(MultiStateButton button, int state)
        {
            var look = albumLookDrawer.CurrentLookViews;
            
            switch (state)
            {
                case 0:
                    look.Sort(ByPublishDate);
                    break;
                case 1: 
                    look.Sort(ByLikes);
                    break;
            }

            // Sibling order follows the list order, which sets the on-screen order under a layout
            // group.
            for (var index = 0; index < look.Count; index++)
            {
                var namedWardrobeLookView = look[index];
                namedWardrobeLookView.transform.SetSiblingIndex(index);
            }

            var layoutGroup = albumLookDrawer.Root.GetComponent<LayoutGroup>();
            // Runs only if the root has a LayoutGroup.
            if (layoutGroup) layoutGroup.CalculateLayoutInputVertical();
        }

        private int ByLikes(NamedWardrobeLookView x, NamedWardrobeLookView y)
        {
            // Comparing y to x sorts in descending order. Likes 5 and 9 put the 9 first.
            Protocol.WardrobeLookInfo a = y.Look.LookInfo as Protocol.WardrobeLookInfo;
            if (a != null)
            {
                Protocol.WardrobeLookInfo b = x.Look.LookInfo as Protocol.WardrobeLookInfo;
                if (b != null) return a.Likes.CompareTo(b.Likes);
            }

            // Looks without a WardrobeLookInfo compare as equal. List.Sort is not stable, so their
            // relative order may change.
            return 0;
        }

        private int ByPublishDate(NamedWardrobeLookView x, NamedWardrobeLookView y)
        {
            Protocol.WardrobeLookInfo a = y.Look.LookInfo as Protocol.WardrobeLookInfo;
            if (a != null)
            {
                Protocol.WardrobeLookInfo b = x.Look.LookInfo as Protocol.WardrobeLookInfo;
                if (b != null) return a.PublishTime.CompareTo(b.PublishTime);
            }

            return 0;
        }
    }
}
