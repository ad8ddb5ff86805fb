using System.Common;

using Atomic.Bridge;
using Atomic.Core;

namespace Model
{
	/// <summary>
	/// Background model with no members of its own.
	/// </summary>
	[Factory]
	[Aggregate(typeof(Entity))]
	public class BackgroundEntity : Part
	{
		public BackgroundEntity()
		{
		}
	}
}
