/*
 * A slot stores only the id of its clothes, and setting ClothesId raises Changed for listeners.
 * The extensions turn that id back into a clothes part from the inventory held by
 * CurrentClothesInventoryService. IsChild works differently: it compares against the slot's first
 * child part by entity id.
 */
using System;
using System.Linq;
using Protocol;
using UnityEngine;
using UI; 

namespace Model {
  [FactoryAttribute]
  [System.Common.Aggregate(typeof(Entity))]
  public class SlotEntity : DataHolder<SlotData> {
    private Id clothesId;

    public event Action<SlotEntity> Changed; 

    protected virtual void FireChanged() {
      // The handler is copied to a local first so an unsubscribe between the check and the call
      // cannot null it.
      Action<SlotEntity> e = Changed;
      if (e != null) e(this);
    }

    [InspectedProperty]
    public Id ClothesId {
      get {
        return clothesId;
      }
      set {
        // Changed fires on every set, even when the value is the same.
        clothesId = value;
        FireChanged();
      }
    }

  }

  public class SlotEntityComparer : System.Collections.Generic.IEqualityComparer<SlotEntity> {
    
    /// <summary>
    /// Slots count as equal when they hold the same clothes id, including two empty slots.
    /// </summary>
    public bool Equals(SlotEntity x, SlotEntity y) { return x.ClothesId == y.ClothesId; }

    public int GetHashCode(SlotEntity obj) { return obj.ClothesId.GetHashCode(); }
  }

  public static class SlotEntityExtensions {
    public static void ChangeItem(this SlotEntity slotEntity, ClothesEntity item) {
      if (slotEntity == null) {
        Debug.LogWarning("No slotEntity");
        return;
      }
      // A null item clears the slot to Id.Empty.
      slotEntity.ClothesId = item == null ? Id.Empty : item.GetComponent<ClothesEntity>().ClothesInfo.Id;
    }

    public static bool IsChild(this SlotEntity slotEntity, ClothesEntity item) {
      if (slotEntity == null) return false;
      if (item == null) {
        Debug.LogWarning("Item is null in IsChild");
        return false;
      }
      var childItem = slotEntity.GetFirstChild<ClothesEntity>();
      if (childItem == null) return false;
      return childItem.GetComponent<IEntity>().Id == item.GetComponent<IEntity>().Id;
    }

    public static ClothesEntity GetClothesEntity(this SlotEntity slotEntity) {
      if (slotEntity == null) {
        Debug.LogWarning("SlotEntity == null in GetClothesEntiity");
        return null;
      }
      var targetId = slotEntity.ClothesId; 
      // An empty slot returns null without querying the inventory.
      if (targetId == Id.Empty) return null;

      var clothes = Registry.GetService<CurrentClothesInventoryService>().Current;
      // Returns the first item whose info id matches, or null if none does.
      return clothes.Items.FirstOrDefault(o => o.ClothesInfo.Id == targetId);
    }
  }
}
