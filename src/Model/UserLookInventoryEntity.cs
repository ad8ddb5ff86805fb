/*
 * Look inventory of WardrobeLookEntity items whose add hook does nothing more.
 */
using System.Common;

namespace Model {
  [FactoryAttribute]
  [Aggregate(typeof(Entity))]
  public class UserLookInventoryEntity : CommonLookInventoryEntity<WardrobeLookEntity> {
    protected override void OnAddLook(LookEntity lookEntity) {}
  }
}
