/*
 * Release lets callers drop a look view through a possibly missing service, and does nothing when
 * either the service or the view is absent.
 */
using UI;
using UI.Room;

namespace Services
{
    public static class LookCreationServiceExtensions
    {
        public static void Release(this LookCreationService lookCreationService, LookEntityView lookView)
        {
            if (lookCreationService != null)
            {
                if (lookView)
                {
                    lookCreationService.ReleaseFromCache(lookView);
                }
            }
        }
    }
}
