/*
 * Extension helpers for clothing entities and their wardrobe records: comparing, copying, finding
 * used slots, and building UI GameObject trees that draw a garment as stacked images.
 * CreateGameObjectImpl resolves each active metastyle id through the registered data service and
 * adds one sprite layer per id in Id order. It applies per-id tint colours and, for a texture
 * metastyle, adds masked copies of the texture. CommonClothesInventoryEntity fills its host entity
 * with clothes child entities built from ClothesInfo records, filling in default metaslots when a
 * record has none.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Protocol;
using Rect = UnityEngine.Rect;

namespace Model
{
    public static partial class ClothesEntityExtensions
    {
        #region ClothesEntityExtensions

        public static bool IsAtelier(this ClothesEntity clothesEntity)
        {
            return UI.LookEntityExtensions.IsAtelier(clothesEntity.ClothesInfo);
        }

        public static bool IsRealItem(this ClothesEntity clothesEntity)
        {
            // An item counts as real when its data has a non-empty purchase link.
            return clothesEntity.Data.LinkToPurchase.Length > 0;
        }

        /// <summary>
        /// Создает копию clothesInfo со всеми массивами и полями
        /// </summary>
        public static WardrobeClothesInfo Clone(this WardrobeClothesInfo clothesInfo)
        {
            var newClothesInfo = clothesInfo.CopyData();
            // Each metaslot goes through CopyData and Links is rebuilt with ToArray, so the clone
            // gets its own arrays instead of the source's.
            newClothesInfo.Metaslots = clothesInfo.Metaslots.Select(x => x.CopyData()).ToArray();
            newClothesInfo.Links = clothesInfo.Links.Select(x => x).ToArray();
            return newClothesInfo;
        }


        public static GameObject CreateGameObject(this ClothesEntity clothesEntity, bool preview, bool drawDefaultMetastylesIfNeeded = false)
        {
            // rect receives the bounds through the out parameter and is then dropped; callers of
            // this overload get only the GameObject.
            var rect = Rect.MinMaxRect(0, 0, 0, 0);
            return CreateGameObject(clothesEntity, preview, out rect, drawDefaultMetastylesIfNeeded);
        }

        /// <summary>
        /// Equal when the data id matches, the active metastyle ids match position by position, and
        /// each metaslot colour matches, with two null colours counting as equal. The other entity
        /// is indexed by this entity's counts, so it must have at least as many ids and metaslots;
        /// extra entries on its side are not compared.
        /// </summary>
        public static bool IsSame(this ClothesEntity clothesEntity, ClothesEntity otherClothesEntity)
        {
            if (clothesEntity.Data.Id != otherClothesEntity.Data.Id) return false;

            for (var i = 0; i < clothesEntity.ActiveMetastyleIds.Count; i++)
            {
                var id1 = clothesEntity.ActiveMetastyleIds[i];
                var id2 = otherClothesEntity.ActiveMetastyleIds[i];
                if (id1 != id2) return false;
            }

            for (var i = 0; i < clothesEntity.ClothesInfo.Metaslots.Length; i++)
            {
                var c1 = clothesEntity.ClothesInfo.Metaslots[i];
                var c2 = otherClothesEntity.ClothesInfo.Metaslots[i];
                if (c1.Color == null && c2.Color == null) continue;
                // Exactly one colour null is a mismatch; past this point both have values, which
                // must be equal.
                if (c1.Color == null != (c2.Color == null)) return false;
                if (c1.Color.GetValueOrDefault() != c2.Color.Value || c1.Color == null) return false;
            }
            return true;
        }

        public static GameObject CreateGameObject(this ClothesEntity clothesEntity, Rect parentRect, bool preview, bool drawDefaultMetastylesIfNeeded = false)
        {
            // A null entity gives an empty named GameObject and a warning instead of throwing, so
            // callers always have something to parent.
            if (clothesEntity == null)
            {
                Debug.LogWarning("ClothesEntity == null");
                return new GameObject("Fake object");
            }
            return CreateGameObjectImpl(clothesEntity, parentRect, preview, drawDefaultMetastylesIfNeeded);
        }
        
        static GameObject CreateGameObjectImpl(this ClothesEntity clothesEntity, Rect parentRect, bool preview, bool drawDefaultMetastylesIfNeeded = false)
        {
            var dataService = Registry.GetService<IDataService>();
            // The bound ClothesData is used only to name the root object.
            var clothesData = clothesEntity.GetComponent<DataBindable>().GetData<ClothesData>();
            var go = new GameObject($"ClothesData : {clothesData.Id}", typeof(AspectRatioFitter));
            go.GetOrAddRectTransform();
            var fitter = go.GetComponent<AspectRatioFitter>();
            // For example, a 200x100 rect gives an aspect of 2. Only a NaN result, as from a 0x0
            // rect, falls back to 1.
            var aspect = parentRect.width / parentRect.height;
            if (float.IsNaN(aspect))
            {
                aspect = 1;
                Debug.LogWarning("Aspect is Nan. ClothesData : " + clothesData.Id);
            }
            fitter.aspectRatio = aspect;
            fitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            // When a preview sprite exists, it alone is drawn and no metastyle layers are built.
            if (preview && clothesEntity.Data.Preview != null && clothesEntity.Data.Preview.Sprite != null)
            {
                var previewGO = clothesEntity.Data.Preview.CreateGameObject(parentRect);
                previewGO.transform.SetParent(go.transform, false);
            }
            else
            {
                // If any active id resolves to a ClothesMetastyleData, all ids are read as
                // metastyles; otherwise they are read as SpriteInfoData. Ids that resolve to
                // nothing are dropped. Sorting by Id fixes the stacking order, since later
                // siblings draw on top. The query is deferred, so the lookups run again in the
                // mask loop below.
                var metastyleData = clothesEntity.ActiveMetastyleIds.Select(o => dataService.GetData<ClothesMetastyleData>(o)).FirstOrDefault(o => o != null);
                var data = metastyleData != null ? 
                    clothesEntity.ActiveMetastyleIds.Select<string, DataObject>(o => dataService.GetData<ClothesMetastyleData>(o)).Where(x => x != null).OrderBy(x => x.Id) : 
                    clothesEntity.ActiveMetastyleIds.Select<string, DataObject>(o => dataService.GetData<SpriteInfoData>(o)).Where(x => x != null).OrderBy(x => x.Id);
                ClothesMetastyleData textureMetastyle = null;
                foreach (var dataObject in data)
                {
                    var metastyle = dataObject as ClothesMetastyleData;
                    var spriteInfo = dataObject as SpriteInfoData;

                    // A metastyle supplies its sprite through its own SpriteInfo.
                    if (spriteInfo == null && metastyle != null) spriteInfo = metastyle.SpriteInfo;

                    if (dataObject == null || spriteInfo == null) continue;

                    if (metastyle != null)
                    {
                        if (metastyle.IsTexture)
                        {
                            // A texture is not drawn as a layer. If several are active, the last
                            // one in Id order is kept.
                            textureMetastyle = metastyle;
                            continue; //texture 
                        }
                        else if (!string.IsNullOrEmpty(metastyle.RefMetastyleName) && drawDefaultMetastylesIfNeeded)
                        {
                            // With the flag set, the metastyle named by RefMetastyleName in the
                            // same metaslot is drawn first, so it sits beneath this layer. If no
                            // metastyle has that name, nothing extra is added.
                            var metaslotData = clothesEntity.GetClothesMetaslotDataByMetastyle(metastyle);
                            var refMetastyle = metaslotData.Metastyles.FirstOrDefault(x => x.Name == metastyle.RefMetastyleName);
                            if (refMetastyle != null)
                            {
                                var refMetastyleGO = refMetastyle.SpriteInfo.CreateGameObject(parentRect);
                                refMetastyleGO.transform.SetParent(go.transform, false);
                            }
                        }
                    }

                    var layerGO = spriteInfo.CreateGameObject(parentRect);
                    layerGO.transform.SetParent(go.transform, false);
                    // The layer is named by data id. Any tint for that id is applied to the first
                    // Image in the layer.
                    layerGO.name = dataObject.Id;
                    if (clothesEntity.ActiveMetaslyleIdColorDict.ContainsKey(dataObject.Id))
                    {
                        layerGO.GetComponentInChildren<Image>().color = clothesEntity.ActiveMetaslyleIdColorDict[dataObject.Id];
                    }
                }

                if (textureMetastyle != null)
                {
                    //отдельно накладываем маску, потому что метастайлы не должны смещаться после наложения маски. 
                    //влияет на правильность отображенная одежды после применения маски, которую нужно отображать в edtor
                    foreach (var dataObject in data)
                    {
                        var metastyle = dataObject as ClothesMetastyleData;
                        if (metastyle == null || metastyle.IsTexture) continue;
                        var maskGO = metastyle.SpriteInfo.CreateGameObject(parentRect);

                        var image = maskGO.GetComponentInChildren<Image>();
                        image.gameObject.AddComponent<Mask>().showMaskGraphic = false;
                        maskGO.transform.SetParent(go.transform, false);

                        var textureGO = textureMetastyle.SpriteInfo.CreateGameObject(parentRect);
                        textureGO.transform.SetParent(image.transform, false);
                        var textureImage = textureGO.GetComponentInChildren<Image>();
                        // Anchors from 0 to 1 stretch the texture over its parent, so it covers
                        // the whole masked area.
                        textureImage.rectTransform.anchorMin = Vector2.zero;
                        textureImage.rectTransform.anchorMax = Vector2.one; 

                        // The texture tint is keyed by the texture's id and is applied to every
                        // copy.
                        if (clothesEntity.ActiveMetaslyleIdColorDict.ContainsKey(textureMetastyle.Id))
                        {
                            textureGO.GetComponentInChildren<Image>().color = clothesEntity.ActiveMetaslyleIdColorDict[textureMetastyle.Id];
                        }
                    }
                }
            }

            return go;
        }

        public static GameObject CreateGameObjectByData(this ClothesData data, Rect parentRect)
        {
            var go = new GameObject($"DefaultClothesData : {data.Id}", typeof(AspectRatioFitter));
            go.GetOrAddRectTransform();
            var fitter = go.GetComponent<AspectRatioFitter>();
            var aspect = parentRect.width / parentRect.height;
            if (float.IsNaN(aspect))
            {
                aspect = 1;
                Debug.LogError("Aspect is Nan");
            }
            fitter.aspectRatio = aspect;
            fitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            // Only the first metastyle across all metaslots is drawn. With none, or with no
            // sprite, the returned container is empty.
            var metastyleData = data.Metaslots.SelectMany(o => o.Metastyles).FirstOrDefault();
            if (metastyleData != null && metastyleData.SpriteInfo.Sprite != null)
            {
                var layerGO = metastyleData.SpriteInfo.CreateGameObject(parentRect);
                layerGO.transform.SetParent(go.transform, false);
            }

            return go;
        }

        public static IEnumerable<SlotData> GetUsedSlots(this IInventory<ClothesEntity> source)
        {
            return source.Items.GetUsedSlots();
        }

        /// <summary>
        /// The HashSet keeps each slot once, so two items in the same slot report it a single time.
        /// Items whose data id is unknown are logged and skipped. The result is built at once, not
        /// lazily.
        /// </summary>
        public static IEnumerable<SlotData> GetUsedSlots(this IEnumerable<ClothesEntity> clothesEntityItems)
        {
            var dataService = Registry.GetService<IDataService>();
            var usedSlots = new HashSet<SlotData>();
            foreach (var clothesEntity in clothesEntityItems)
            {
                var clothesData = dataService.GetData<ClothesData>(clothesEntity.ClothesInfo.DataId);
                if (clothesData != null)
                {
                    usedSlots.Add(clothesData.UseSlot);
                }
                else
                {
                    Debug.LogWarningFormat("Can't find data for clothesid: {0}",clothesEntity.ClothesInfo.DataId);
                }
            }
            return usedSlots;
        }

        public static WardrobeClothesInfo Copy(this WardrobeClothesInfo clothesInfo)
        {
            // Unlike Clone, this builds a new record field by field and copies each metaslot
            // through the ClothesMetaslotInfo constructor. Only the fields assigned below are
            // carried over. Metaslots must be non-null, while a null Links stays null.
            var metaslotInfs = new ClothesMetaslotInfo[clothesInfo.Metaslots.Length];
            for (var i = 0; i < clothesInfo.Metaslots.Length; i++)
            {
                var metaslot = clothesInfo.Metaslots[i];
                metaslotInfs[i] = new ClothesMetaslotInfo(metaslot);
            }

            var wardrobeClothesInfo = new WardrobeClothesInfo();
            wardrobeClothesInfo.Id = clothesInfo.Id;
            wardrobeClothesInfo.BaseId = clothesInfo.BaseId;
            wardrobeClothesInfo.DataId = clothesInfo.DataId;
            wardrobeClothesInfo.Links = clothesInfo.Links == null ? null : clothesInfo.Links.Select(a => a).ToArray();
            wardrobeClothesInfo.Metaslots = metaslotInfs;
            wardrobeClothesInfo.Score = clothesInfo.Score;
            wardrobeClothesInfo.State = clothesInfo.State;
            wardrobeClothesInfo.TimeEnd = clothesInfo.TimeEnd;
            wardrobeClothesInfo.TimeStart = clothesInfo.TimeStart;
            return wardrobeClothesInfo;
        }
        
        #endregion
    }
    /// <summary>
    /// Clothes are stored as child entities of the host entity injected through FromThis, and data
    /// is resolved through the registry's data service.
    /// </summary>
    public abstract class CommonClothesInventoryEntity<T> : Inventory<T> where T : Part
    {
        [FromRegistry] private IDataService dataService;
        [FromThis] private IEntity entity;

        protected CommonClothesInventoryEntity()
        {
        }

        #region public methods

        public void UpdateClothes(ClothesInfo[] clothesInfos)
        {
            // Every child of the host is removed before the new set is added, so the result holds
            // only the given records.
            ClearClothes();
            AddClothes(clothesInfos);
        }

        /// <summary>
        /// Virtual so subclasses can change batch adding; by default each record goes through the
        /// single-item AddClothes.
        /// </summary>
        public virtual void AddClothes(ClothesInfo[] clothesInfos)
        {
            foreach (var clothesInfo in clothesInfos)
            {
                AddClothes(clothesInfo);
            }
        }

        /// <summary>
        /// Returns null after a warning when the data id is unknown. A record with no metaslots is
        /// filled in place from the data: each metaslot gets all its metastyle ids and the first
        /// one as active. For example, 2 metaslots with 3 metastyles each give 2 entries of 3 ids.
        /// First throws if a metaslot has no metastyles.
        /// </summary>
        public T AddClothes(ClothesInfo clothes)
        {
            var clothesData = dataService.GetData<ClothesData>(clothes.DataId);
            if (clothesData != null)
            {
                if (clothes.Metaslots == null || clothes.Metaslots.Length == 0)
                {
                    clothes.Metaslots = new ClothesMetaslotInfo[clothesData.Metaslots.Length];
                    for (var i = 0; i < clothesData.Metaslots.Length; i++)
                    {
                        var metaslotData = clothesData.Metaslots[i];
                        clothes.Metaslots[i] = new ClothesMetaslotInfo
                        {
                            ActiveMetastyleDataId = metaslotData.Metastyles.First().Id,
                            DataId = clothesData.Metaslots[i].Id,
                            MetastyleDataIds = clothesData.Metaslots[i].Metastyles.Select(x => x.Id).ToArray()
                        };
                    }
                }
                
                return ModelUtility.CreateClothesEntity<T>(this.entity, clothesData, clothes);
            }

            Debug.LogWarningFormat("No data for {0}", clothes.DataId);
            return null;
        }

        public void ClearClothes()
        {
            // This removes every child of the host, not only clothes.
            entity.RemoveAllChildren();
        }

        public void RemoveClothes(long id)
        {
            RemoveClothes(new Id(id));
        }

        public void RemoveClothes(Id id)
        {
            // Children without a ClothesEntity or without ClothesInfo are skipped. If nothing
            // matches, nothing is removed.
            var clothesEntity =
                entity.Children.Select(o => o.GetComponent<ClothesEntity>()).Where(x => x != null && x.ClothesInfo != null).FirstOrDefault(o => o.ClothesInfo.Id == id);
            if (clothesEntity != null)
            {
                entity.RemoveChild(clothesEntity.GetComponent<IEntity>());
            }
        }

        #endregion
    }
}
