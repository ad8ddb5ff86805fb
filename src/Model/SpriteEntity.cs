/*
 * Plain entity part used for sprites, with no added members.
 */
using System.Common;

namespace Model {
  [FactoryAttribute]
  [Aggregate(typeof(Entity))]
  public class SpriteEntity : Part {
  }
}
