/*
 * Keeps a tree of entities: each holds a list of its children and a reference to its parent, and
 * AddChild and RemoveChild keep the two in step. Every attach or detach is announced to the
 * entity's IChildChangedNotifiy components and its own Changed event. When the entity belongs to a
 * model, it is also announced to ModelImpl, which registers or unregisters the whole child
 * subtree. Children must be concrete Entity instances, since both methods cast to Entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Common;
using System.Runtime.Remoting;

namespace Model
{
	[Aggregate(typeof(DataBindable))]
	[Factory]
	public class Entity : Part, IEntity
	{
		public event Action<IEntity, IEntity, bool> Changed;

		[InspectedProperty(Name = true)]
		public EntityId Id { get; set; }

		[InspectedProperty]
		public string TypeId { get; set; }

		[InspectedProperty]
		public IModel Model { get; set; }

		[InspectedProperty]
		public IEntity Parent { get; private set; }

		[InspectedProperty]
		public IEnumerable<IEntity> Children { get { return children.Cast<IEntity>(); } }

		public int ChildrenCount { get { return children.Count; } }

		private List<Entity> children = new List<Entity>();

		public void AddChild(IEntity child)
		{
			// Self-parenting is rejected here because CheckRecursively starts from this entity's
			// parent and would miss it.
			if (child == this)
			{
				throw new Exception("Child " + child.Id + " is parent " + Id);
			}

			if (child.Parent != null)
			{
				throw new Exception("Child " + child.Id + " has parent " + child.Parent.Id);
			}

			// All checks run before any state changes, so a rejected child leaves both trees as
			// they were. Example: adding A's grandparent G under A fails because the walk up from
			// A reaches G.
			CheckIdRecursively(child);
			CheckRecursively(this, child);

			children.Add((Entity)child);
			((Entity)child).Parent = this;

			var notify = GetComponents<IChildChangedNotifiy>();
			foreach (var n in notify)
			{
				n.OnChildChanged(child, true);
			}

			this.Changed.Dispatch(this, child, true);
			// Without a model the subtree is registered later, when this entity or an ancestor is
			// attached under a modeled parent, since ModelImpl walks all descendants.
			if (Model != null)
			{
				((ModelImpl)Model).NotifyChildChanged(this, child, true);
			}
		}

		private void CheckIdRecursively(IEntity child)
		{
			if (child.Id == EntityId.Empty)
			{
				throw new Exception("Entity id is empty");
			}

			foreach (IEntity grandChild in child.Children)
			{
				CheckIdRecursively(grandChild);
			}
		}
		private void CheckRecursively(IEntity parent, IEntity child)
		{
			while(parent.Parent != null)
			{
				if (parent.Parent == child)
				{
					throw new Exception("Child " + child.Id + " already in hierarchy");
				}

				parent = parent.Parent;
			}
		}

		public void RemoveChild(IEntity child)
		{
			if (child.Parent != this)
			{
				throw new Exception("Child " + child.Id + " not found in  " + Id);
			}

			// Announcements run in the reverse order of AddChild and detaching comes last, so the
			// model and listeners still see the child attached while they handle the removal.
			if (Model != null)
			{
				((ModelImpl)Model).NotifyChildChanged(this, child, false);
			}
			this.Changed.Dispatch(this, child, false);

			var notify = GetComponents<IChildChangedNotifiy>();
			foreach (var n in notify)
			{
				n.OnChildChanged(child, false);
			}

			children.Remove((Entity)child);
			((Entity)child).Parent = null;
		}

		public void RemoveAllChildren()
		{
			// Loops run over a snapshot, so handlers that change the child list cannot disturb
			// them; every child is announced to every listener before any child is detached.
			Entity[] copy = this.children.ToArray();

			if (Model != null)
			{
				foreach (var child in copy)
				{
					((ModelImpl)Model).NotifyChildChanged(this, child, false);
				}
			}

			if(Changed != null)
				foreach (var child in copy)
				{
					this.Changed.Dispatch(this, child, false);
				}

			var notify = GetComponents<IChildChangedNotifiy>();
			foreach (var n in notify)
			{
				foreach (var child in copy)
				{
					n.OnChildChanged(child, false);
				}
			}

			foreach (var child in copy)
			{
				child.Parent = null;
			}
			children.Clear();
		}
	}
}
