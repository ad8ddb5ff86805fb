/*
 * Wardrobe clothes inventory that can also be viewed as a base ClothesEntity inventory through
 * InventoryUtility.Cast.
 */
using System.Common;

namespace Model {
  [FactoryAttribute]
  [Aggregate(typeof(Entity))]
  public class WardrobeClothesInventoryEntity : CommonClothesInventoryEntity<WardrobeClothesEntity> {
    public IInventory<ClothesEntity> ToClothesEntityInventory() {
      return InventoryUtility.Cast<WardrobeClothesEntity, ClothesEntity>(this);
    }
  }
}
