/*
 * Tracks the selected clothes item and raises Changed when one is assigned; until then it falls
 * back to the first mutable item in the registry-injected inventory service.
 */
using System;
using System.Linq;
using Model;
using UnityEngine;

namespace UI
{
  [DisallowMultipleComponent]
  [Service(typeof (CurrentClothesService))]
  public class CurrentClothesService : Service
  {
    private ClothesEntity _current;
    [FromRegistry]
    private CurrentClothesInventoryService currentClothesInventoryService;

    public event Action<ClothesEntity> Changed;

    public ClothesEntity Current
    {
      get
      {
        if (_current == null)
        {
          // First throws if no item qualifies; this cached fallback raises no Changed event.
          _current = currentClothesInventoryService.Current.Items.First(x => ModelUtility.IsClothesMutable(x.ClothesInfo));
        }
        return _current;
      }
      set
      {
        // Assigning null fires Changed with null, and the next read redoes the fallback.
        _current = value;
        FireChanged(value);
      }
    }

    protected virtual void FireChanged(ClothesEntity newClothes)
    {
      Action<ClothesEntity> changed = Changed;
      if (changed != null)
      {
        changed(newClothes);
      }
    }
  }
}
