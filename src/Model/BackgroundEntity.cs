/*
 * A factory-created part entity with no members of its own.
 */
using System.Common;


namespace Model
{
	[Factory]
	[Aggregate(typeof(Entity))]
	public class BackgroundEntity : Part
	{
		public BackgroundEntity()
		{
		}
	}
}
