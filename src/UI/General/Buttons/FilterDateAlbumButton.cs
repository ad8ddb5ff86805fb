/*
 * Album filter by publish date: state 0 keeps looks from the last 30 days, state 1 from the last
 * 7, and state 2 keeps all dated looks.
 */
using System;
using UI.Album;
using UI.Wardrobe;

namespace UI.General.Buttons
{
    public class FilterDateAlbumButton : FilterButton
    {
        protected override void OnChanged(MultiStateButton button, int state)
        {
            // Removes all three predicates so only the one for the new state stays in the shared
            // list.
            filters.Remove(WeekFilter);
            filters.Remove(MonthFilter);
            filters.Remove(AllFilter);
            
            switch (state)
            {
                case 0: filters.Add(MonthFilter); break;
                case 1: filters.Add(WeekFilter); break;
                case 2: filters.Add(AllFilter); break;
            }

            Filter();
        }

        /// <summary>
        /// The cutoff is taken from the current time at each check. With Now on day 40, looks from
        /// after day 33 pass.
        /// </summary>
        private bool WeekFilter(NamedWardrobeLookView x) { return x.Look.PublishDate > DateTime.Now - TimeSpan.FromDays(7); }

        private bool MonthFilter(NamedWardrobeLookView x) { return x.Look.PublishDate > DateTime.Now - TimeSpan.FromDays(30); }

        /// <summary>
        /// Excludes only looks whose PublishDate equals DateTime.MinValue.
        /// </summary>
        private bool AllFilter(NamedWardrobeLookView x) { return x.Look.PublishDate > DateTime.MinValue; }
    }
}
