/*
 * Clothes inventory of ShopClothesEntity items, with all behaviour inherited.
 */
using System.Common;

namespace Model {
  [FactoryAttribute]
  [Aggregate(typeof(Entity))]
  public class ShopClothesInventoryEntity: CommonClothesInventoryEntity<ShopClothesEntity> {

  }
}
