/*
 * Holds wardrobe looks and takes no extra step when one is added. CurrentWardrobeLook is the first
 * unpublished look, or null when there is none.
 */
using System.Common;
using System.Linq;

namespace Model
{
    [Factory]
    [Aggregate(typeof(Entity))]
    public class WardrobeLookInventoryEntity : CommonLookInventoryEntity<WardrobeLookEntity>
    {
        protected override void OnAddLook(LookEntity lookEntity)
        {
        }

        public WardrobeLookEntity CurrentWardrobeLook
        {
            get { return Items.FirstOrDefault(x => x.Published == false); }
        }

    }
}
