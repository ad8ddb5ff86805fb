/*
 * Follows the model service's current model and keeps the most recently added entity that has a T
 * component. It dispatches OnEntityChanged on each change. Start subscribes and loads the current
 * model, and every model swap resets Entity to null. Subclasses hook BeforeChangeEntity and
 * AfterChangeEntity around each assignment.
 */
using System;
using UnityEngine;

public class EntityObserver<T> : Service, IEntityObserver<T> where T : Part
{
	Model.IModel model;
	Model.EntityId id;

	[FromRegistry]
	ModelService modelService;

	public event Action<T> OnEntityChanged;
	T entity;

	void Start()
	{
		modelService.ModelChanged += OnModelChanged;
		UpdateModel(modelService.CurrentModel);
	}

	/// <summary>
	/// A destroyed observer leaves the model service and the model, so neither keeps it alive.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		modelService.ModelChanged -= OnModelChanged;
		if (this.model != null)
		{
			this.model.Changed -= model_Changed;
		}
	}

	[InspectedProperty]
	public T Entity
	{
		get { return entity; }
		set {
			BeforeChangeEntity();
			entity = value;
			AfterChangeEntity();
		}
	}

	protected virtual void BeforeChangeEntity()
	{
	}

	protected virtual void AfterChangeEntity()
	{
	}

	void OnModelChanged(Model.IModel obj)
	{
		UpdateModel(obj);
	}

	void UpdateModel(Model.IModel model)
	{
		if (this.model != null)
		{
			this.model.Changed -= model_Changed;
		}
		this.model = model;

		// The entity is cleared on every model swap, and the null is dispatched below.
		Entity = null;
		if (this.model != null)
		{
			this.model.Changed += model_Changed;
		}

		OnEntityChanged.Dispatch(Entity);
	}

	void model_Changed(Model.IModel model, Model.IEntity obj, bool added)
	{
		if (added)
		{
			// The cast throws for entities that are not Part. Each added entity carrying T
			// replaces the current one, so the last one added wins.
			var e = ((Part)obj).GetComponent<T>();
			if (e != null)
			{
				Entity = e;
				id = obj.Id;
				OnEntityChanged.Dispatch(Entity);
			}
		}
		else if (id != Model.EntityId.Empty && id == obj.Id)
		{
			// A removal clears the entity only when its id matches the tracked one; other removals
			// are ignored.
			Entity = null;
			id = Model.EntityId.Empty;
			OnEntityChanged.Dispatch(Entity);
		}
	}
}
