/*
 * User clothes inventory whose items are WardrobeClothesEntity parts.
 */
using System.Common;

namespace Model {
  [FactoryAttribute]
  [Aggregate(typeof(Entity))]
  public class UserClothesInventoryEntity : CommonClothesInventoryEntity<WardrobeClothesEntity> {

  }
}
