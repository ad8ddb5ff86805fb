/*
 * Helpers for building, attaching and finding entity parts. Create builds a part through Factory
 * and stamps it with a new id and its type name. CreateChild can bind data to that part and then
 * adds it under a parent entity. Owners that track typed children use SetToVariable and
 * RemoveFromVariable as children come and go.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Model {
  public static class PartExtensions {
    public static IEntity Entity(this Part part) {
      return part == null ? null : part.GetComponent<IEntity>();
    }

    public static T Get<T>(this Part part, IEntity modelEntity) where T : Part {
      var p = modelEntity as Part;
      // The part the method is called on is ignored: the lookup runs on the passed entity, and the
      // result is null when that entity is not a Part or lacks T.
      return p == null ? null : p.GetComponent<T>();
    }

    public static bool SetToVariable<T>(this Part part, IEntity from, ref T to) where T : Part {
      var found = part.Get<T>(from);
      if (found != null) {
        to = found;
        return true;
      }
      return false;
    }

    public static bool RemoveFromVariable<T>(this Part part, IEntity from, ref T to) where T : Part {
      var found = part.Get<T>(from);
      // The variable is cleared only while it still holds this same component, so removing another
      // child of that type leaves it alone.
      if (found != null && to == found) {
        to = null;
        return true;
      }
      return false;
    }

    public static void CreateChildrenFromData<T, TData>(this Part part, IEnumerable<TData> dataObject)
    where T: Part
    where TData: DataObject {
      foreach (var data in dataObject) part.CreateChild<T, TData>(data);
    }

    public static T Create<T>() where T : Part {
      var entity = Factory.Create<T>();
      var entityComponent = entity.GetComponent<Entity>();
      entityComponent.Id = EntityId.NewEntityId();
      // TypeId is the short class name, for example "SpriteEntity" for Create<SpriteEntity>().
      entityComponent.TypeId = typeof (T).Name;
      return entity;
    }

    public static T CreateChild<T, TData>(this Part parent, TData targetData = null) where T: Part where TData: DataObject {
      var element = Create<T>();
      // Binding is skipped for null data and when TData is the base DataObject itself.
      if (typeof(TData) != typeof(DataObject) && targetData != null) {
        var view = element.GetComponent<DataBindable>();
        if (view != null) view.Data = targetData; 
      }
      // The parent must carry an IEntity component, since this call has no null check.
      parent.GetComponent<IEntity>().AddChild(element.GetComponent<IEntity>());
      return element;
    }

    public static int ChildCount(this Part part) {
      if (part == null) {
        Debug.LogWarning("Part is null in ChildCount");
        return 0;
      }

      var entityComponent = part.GetComponent<Entity>();
      return entityComponent.ChildrenCount;
    }

    public static T GetFirstChild<T>(this Part part) where T: Part {
      if (part.ChildCount() == 0) return null;
      // A first child that is not a Part gives null, as does one without T.
      var element = part.GetComponent<IEntity>().Children.FirstOrDefault() as Part;

      if (element != null) return element.GetComponent<T>();
      return null;
    }

    public static T GetLastChild<T>(this Part part) where T: Part {
      // The explicit null check returns before ChildCount can log its warning.
      if (part == null || part.ChildCount() == 0) return null;
      var element = part.GetComponent<IEntity>().Children.LastOrDefault() as Part;

      if (element != null) return element.GetComponent<T>();
      return null;
    }
  }
}
