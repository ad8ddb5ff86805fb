/*
 * Indexes every entity registered under the model by id and announces registrations through
 * Changed. Entity.AddChild and RemoveChild call NotifyChildChanged. It validates the whole subtree
 * first, then updates the id map and each entity's Model. On add it dispatches parents before
 * children; on removal, children before parents.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Common;

namespace Model
{
	public class ModelImpl : IModel
	{
		public event Action<IModel, IEntity, bool> Changed;

		[InspectedProperty]
		public IEntity Root { get; private set; }

		[InspectedProperty]
		public IEnumerable<IEntity> Entities { get { return entities.Values.Cast<IEntity>(); } }
		public IEntity this[EntityId id]
		{
			get
			{
				Entity entity;
				// An unknown id leaves entity null, so the indexer returns null rather than
				// throwing.
				entities.TryGetValue(id, out entity);
				return entity;
			}
		}

		public ModelImpl()
		{
			// The root gets its Model set here but is not put into the id map.
			Root = Factory.Create<Entity>();
			((Entity)Root).Model = this;
		}

		private void AddChild(IEntity child)
		{
			// The entire subtree is validated before anything is registered.
			CheckEntityRecursively(child, true);
			AddRecursively(child);
			DispatchRecursively(child, true);
		}

		private void RemoveChild(IEntity child)
		{
			CheckEntityRecursively(child, false);
			// Events go out while the subtree is still registered, so handlers can still look its
			// entities up by id.
			DispatchRecursively(child, false);
			RemoveRecursively(child);
		}

		private void CheckEntityRecursively(IEntity child, bool added)
		{
			if (added)
			{
				// A subtree already owned by any model, this one included, is rejected.
				if (child.Model != null)
				{
					throw new Exception("Entity " + child.Id + " already added");
				}

				if (child.Id == EntityId.Empty)
				{
					throw new Exception("Entity id is Empty");
				}
			}
			else
			{
				if (child.Model != this)
				{
					throw new Exception("Entity " + child.Id + " already removed");
				}
			}

			foreach (IEntity grandChild in child.Children)
			{
				CheckEntityRecursively(grandChild, added);
			}
		}

		private void AddRecursively(IEntity child)
		{
			// Ids are compared with EntityId.Comparer; a collision reports the type ids of both
			// entities.
			if (entities.ContainsKey(child.Id))
			{
				throw new Exception("Entity " + child.Id + " already exist [exist type : " + entities[child.Id].TypeId + " , new type : " + child.TypeId + "]");
			}

			entities.Add(child.Id, (Entity)child);
			((Entity)child).Model = this;

			foreach (IEntity grandChild in child.Children)
			{
				AddRecursively(grandChild);
			}
		}

		private void RemoveRecursively(IEntity child)
		{
			entities.Remove(child.Id);
			((Entity)child).Model = null;

			foreach (IEntity grandChild in child.Children)
			{
				RemoveRecursively(grandChild);
			}
		}

		private void DispatchRecursively(IEntity child, bool added)
		{
			if (added)
			{
				this.Changed.Dispatch(this, child, added);

				foreach (IEntity grandChild in child.Children)
				{
					DispatchRecursively(grandChild, added);
				}
			}
			else
			{
				foreach (IEntity grandChild in child.Children)
				{
					DispatchRecursively(grandChild, added);
				}

				this.Changed.Dispatch(this, child, added);
			}
		}

		public void NotifyChildChanged(IEntity parent, IEntity child, bool added)
		{
			if (added)
			{
				AddChild(child);
			}
			else
			{
				RemoveChild(child);
			}
		}

		private Dictionary<EntityId, Entity> entities = new Dictionary<EntityId, Entity>(EntityId.Comparer);
	}
}
