/*
 * Holds the atelier subset of clothes. Incoming clothes infos are filtered to atelier ones, and
 * the stored items are split into custom (recoloured) and default views by IsCustom.
 */
using System.Linq;
using System.Collections.Generic;
using System.Common;


using UI;

namespace Model
{
	[Factory]
	[Aggregate(typeof(Entity))]
	public class AtelierClothesInventoryEntity : CommonClothesInventoryEntity<WardrobeClothesEntity>
	{
		public AtelierClothesInventoryEntity()
		{
		}

		public IInventory<ClothesEntity> ToClothesEntityInventory()
		{
			// Returns a view typed for plain clothes entities, built from this inventory's items.
			return this.Cast<WardrobeClothesEntity, ClothesEntity>();
		}

		public override void AddClothes(Protocol.ClothesInfo[] clothesInfos)
		{
			foreach (var clothesInfo in clothesInfos)
			{
				if (clothesInfo.IsAtelier())
				{
					AddClothes(clothesInfo);
				}
			}
		}

		public IEnumerable<WardrobeClothesEntity> CustomItems
		{
			get
			{
				// These views are lazy LINQ queries, so they reflect Items at the moment they are
				// enumerated.
				return Items.Where(x => x.IsCustom);
			}
		}

		public IEnumerable<WardrobeClothesEntity> DefaultItems
		{
			get
			{
				return Items.Where(x => !x.IsCustom);
			}
		}
	}
}
