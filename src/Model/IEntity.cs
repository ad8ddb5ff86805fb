using System;
using System.Collections.Generic;

namespace Model
{
	public interface IEntity : IPartInterface
	{
		event Action<IEntity, IEntity, bool> Changed;

		EntityId Id { get; }

		string TypeId { get; }

		IModel Model { get; }

		IEntity Parent { get; }

		IEnumerable<IEntity> Children { get; }

		void AddChild(IEntity child);

		void RemoveChild(IEntity child);

		void RemoveAllChildren();
	}
}
