/*
 * Reveals match icons one by one: Show fills the icons, hides every child of their root, and
 * returns an observable whose tick x activates child x.
 */
namespace UI.Journey
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using UI.Tournament;

    using UnityEngine;

    using UniRx;

    public class JourneyWinPopupClothesPanel : MonoBehaviour
    {
        [SerializeField]
        private MatchesIcons matchesIcons;

        public float TimeBetweenAppearing = 0.1f;

        public int AmountOfItems = 5;

        public IObservable<long> Show(IEnumerable<SlotData> sameClothes)
        {
            this.matchesIcons.Init(sameClothes.ToArray());

            foreach (Transform current in matchesIcons.root)
            {
                current.gameObject.SetActive(false);
            }

            // Nothing is revealed until the caller subscribes; it then emits 0, 1, 2 and on up to
            // AmountOfItems values.
            return Observable
                .Interval(TimeSpan.FromSeconds(this.TimeBetweenAppearing))
                .Take(this.AmountOfItems)
                .Select(x =>
                    {
                        // Ticks past the child count only emit their index, so with 3 children and
                        // AmountOfItems 5, ticks 3 and 4 show nothing.
                        if (x < matchesIcons.root.childCount)
                        {
                            var current = matchesIcons.root.GetChild((int) x);
                            current.gameObject.SetActive(true);
                        }

                        return x;
                    });                  
        }
    }
}
