/*
 * Keeps one wardrobe look, updating it through SetLook and raising Changed each time a look is
 * set.
 */
using System;
using Model;
using UI;
using UnityEngine;

namespace Services
{
    [Service(typeof(CurrentLookService))]
    public class CurrentLookService : Service
    {

        [InspectedProperty]
        public LookEntity CurrentWardrobeLook { get; private set; }

        public event Action<LookEntity> Changed;

        public void SetLook(LookEntity lookEntity)
        {
            // The first look becomes the stored object; later calls keep that same object and run
            // CopyFromLook on it.
            if (CurrentWardrobeLook == null)
            {
                CurrentWardrobeLook = lookEntity;
            }
            else
            {
                CurrentWardrobeLook.CopyFromLook(lookEntity);
            }
            // Listeners receive the passed-in look, not the stored CurrentWardrobeLook.
            DispatchUtility.Dispatch(Changed, lookEntity);
        }
    }
}
