using System;
using System.Collections.Generic;

namespace Model
{
	public interface IModel
	{
		event Action<IModel, IEntity, bool> Changed;

		IEntity Root { get; }

		IEnumerable<IEntity> Entities { get; }

		IEntity this[EntityId id] { get; }
	}
}
