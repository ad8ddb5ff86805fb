/*
 * Combines the children of several registered entities into one inventory and forwards their
 * change events. Add and Remove subscribe or unsubscribe OnChanged and raise Changed only when the
 * set really changes. Clear detaches every entity before emptying the list. Items is recomputed on
 * each enumeration, so it follows the current children.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Model;

[Factory]
public class CompositeInventory<T> : IInventory<T> where T : Part
{
    private List<IEntity> entities = new List<IEntity>();

    public CompositeInventory()
    {
    }

    #region IInventoryEntity Members

    public event Action<IInventory<T>> Changed;

    [InspectedProperty]
    public IEnumerable<T> Items
    {
        get
        {
            // Children without a T component give null and are filtered out.
            return entities.SelectMany(entity => entity.Children.Cast<Part>(), (entity, child) => child.GetComponent<T>()).Where(item => item != null);
        }
    }

    public void Add(IEntity entity)
    {
        if (!entities.Contains(entity))
        {
            entity.Changed += OnChanged;
            entities.Add(entity);
            Changed.Dispatch(this);
        }
    }

    private void OnChanged(IEntity sender, IEntity child, bool added)
    {
        Changed.Dispatch(this);
    }

    public void Remove(IEntity entity)
    {
        if (entities.Remove(entity))
        {
            entity.Changed -= OnChanged;
            Changed.Dispatch(this);
        }
    }

    public void Clear()
    {
        var temp = entities.ToArray();
        // When no entity is registered, nothing is raised.
        if (temp.Length > 0)
        {
            foreach (var entity in entities)
            {
                entity.Changed -= OnChanged;
            }
            entities.Clear();
            Changed.Dispatch(this);
        }
    }

    #endregion
}
