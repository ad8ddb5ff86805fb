/*
 * Declares no members; its Aggregate and Factory attributes are its only content.
 */
using System.Common;

namespace Model
{
	[Aggregate(typeof(Entity))]
	[Factory]
	public class FigureEntity : Part
	{
		
	}

}
