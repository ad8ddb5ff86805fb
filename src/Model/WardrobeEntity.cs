/*
 * Keeps the wardrobe's garment and look inventories in step with the user's locally stored custom
 * garments and looks. LoadModel clears and rebuilds the atelier, studio and custom garments from
 * game data and storage. It then rebuilds the looks against the garments gathered by the composite
 * inventory. StoreLook, PublishLook, DeleteLook, DeleteClothes and StoreClothes edit UserData
 * lists, save, and return LoadModel's stream, so the model is rebuilt from the updated data. Each
 * new custom garment and each published look takes its id from UserData.LastId, which is then
 * incremented.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using System.Common;
using Protocol;
using System;
using UI;
using UI.Login;
using Data;
using Services;

namespace Model
{
    [Aggregate(typeof(Entity))]
    [Factory]
    public class WardrobeEntity : Part, IChildChangedNotifiy, IPartInterface
    {
        /// <summary>
        /// At most fifty custom garments are kept. Saving one more drops the oldest, which sits at
        /// index 0 of the stored list, along with every stored look whose ClothesIds hold its
        /// id.
        /// </summary>
        public const int MAX_CUSTOM_CLOTHES_COUNT = 50;

        /// <summary>
        /// Cap on stored looks. When PublishLook pushes the list past fifty, the entry at index 0
        /// is dropped, so publishing at 50 entries leaves 50.
        /// </summary>
        public const int MAX_LOOK_COUNT = 50;

        private bool isPublishing;

        [FromRegistry]
        private IDataService dataService;

        [FromRegistry]
        private LocalStoreService localStoreService;

        [InspectedProperty]
        public AtelierClothesInventoryEntity AtelierClothesInventory { get; set; }

        [InspectedProperty]
        public WardrobeLookInventoryEntity WardrobeLookInventoryEntity { get; set; }

        [InspectedProperty]
        public WardrobeClothesInventoryEntity WardrobeClothesInventory { get; set; }

        [InspectedProperty]
        public ShopClothesInventoryEntity ShopClothesInventory { get; set; }

        [InspectedProperty]
        public IInventory<ClothesEntity> ClothesInventory { get { return clothesInventory; } }

        /// <summary>
        /// Collects the child entities added through OnChildAdded. LoadModel and the store methods
        /// read garments from here, so looks can resolve ids across all of those children.
        /// </summary>
        private CompositeInventory<ClothesEntity> clothesInventory = new CompositeInventory<ClothesEntity>();

        public void OnChildChanged(IEntity child, bool added)
        {
            if (added)
                OnChildAdded(child);
            else
                OnChildRemoved(child);
        }

        public void OnChildAdded(IEntity modelEntity)
        {
            // The local variable only tests for the component. The entity itself, not the
            // component, joins the composite field this.clothesInventory.
            var clothesInventory = modelEntity.GetComponent<CommonClothesInventoryEntity<WardrobeClothesEntity>>();
            if (clothesInventory != null)
                this.clothesInventory.Add(modelEntity);
        }

        public void OnChildRemoved(IEntity modelEntity)
        {
        }

        /// <summary>
        /// Moves a bought garment out of the shop inventory by its id, adds the same info to the
        /// wardrobe inventory and returns the new wardrobe entity.
        /// </summary>
        WardrobeClothesEntity OnBuyClothes(WardrobeClothesInfo clothes)
        {
            ShopClothesInventory.RemoveClothes(clothes.Id);
            return WardrobeClothesInventory.AddClothes(clothes);
        }

        /// <summary>
        /// Rebuilds the wardrobe from game data and local storage in order: atelier, studio, custom
        /// garments, then looks. Looks come last so they can resolve every garment id. All work is
        /// done before this returns. The returned stream gives one value, then completes.
        /// </summary>
        public IObservable<Unit> LoadModel()
        {
            // Both inventories are cleared first because every store method calls LoadModel again;
            // without this, each reload would add the same garments once more.
            AtelierClothesInventory.ClearClothes();
            WardrobeClothesInventory.ClearClothes();

            #region Load atelier clothes.

            // Flattens the garments of every atelier collection into one array, in the order
            // GetData returns the collections.
            var datas = (from x in dataService.GetData<CollectionData>()
                         where x.IsAtelier
                         from data in x.Clothes
                         select data).ToArray();

            for (var i = 0; i < datas.Length; i++)
            {
                var data = datas[i];
                // Each atelier garment takes its array index as its id, so with 5 garments the ids
                // run from 0 to 4. Each metaslot lists all of its metastyle data ids.
                AtelierClothesInventory.AddClothes(new WardrobeClothesInfo()
                {
                    Id = new Id(i),
                    DataId = data.Id,
                    Metaslots = (from x in data.Metaslots
                                 select new ClothesMetaslotInfo()
                                 {
                                     DataId = x.Id,
                                     MetastyleDataIds = (from s in x.Metastyles
                                                         select s.Id).ToArray()
                                 }).ToArray()
                });
            }

            #endregion

            #region Load studio clothes.

            datas = (from x in dataService.GetData<CollectionData>()
                     where x.IsStudio
                     from data in x.Clothes
                     select data).ToArray();

            for (var i = 0; i < datas.Length; i++)
            {
                var data = datas[i];
                // Studio ids start ten past the atelier count: with 5 atelier garments the studio
                // ids are 15, 16 and so on, clear of the atelier indices. Custom garments are not
                // yet in the atelier inventory when this count is taken.
                var clothesEntity = WardrobeClothesInventory.AddClothes(new WardrobeClothesInfo()
                {
                    Id = new Id(AtelierClothesInventory.Items.Count() + i + 10),
                    DataId = data.Id,
                    Metaslots = (from x in data.Metaslots
                                 select new ClothesMetaslotInfo()
                                 {
                                     DataId = x.Id,
                                     MetastyleDataIds = (from s in x.Metastyles
                                                         select s.Id).ToArray()
                                 }).ToArray()
                });

                // Activates the first metastyle of the first metaslot, so each studio garment's
                // data must have at least one metaslot with at least one metastyle.
                clothesEntity.GetComponent<ClothesEntity>().ChangeActiveMetastyle(clothesEntity.Data.Metaslots[0].Metastyles[0].Id);
            }
            #endregion

            #region Load custom clothes

            foreach (var customClothes in localStoreService.UserData.CustomClothesList)
            {
                // A custom garment is rebuilt from the atelier garment with the same data id. If
                // there is no such template, the garment is skipped here but stays in storage.
                var customClothesEntity = AtelierClothesInventory
                    .Items.FirstOrDefault(x => x.Data.Id == customClothes.DataId);

                if (customClothesEntity == null)
                    continue;

                // Keeps the stored id that came from UserData.LastId. The metaslots follow the
                // template's metaslots, and each is re-read from game data to get its full
                // metastyle list.
                var clothesEntity = AtelierClothesInventory.AddClothes(new WardrobeClothesInfo()
                {
                    Id = new Id(customClothes.Id),
                    DataId = customClothes.DataId,
                    Metaslots = (from x in customClothesEntity.WardrobeClothesInfo.Metaslots
                                 let metaslotData = dataService.GetData<ClothesMetaslotData>(x.DataId)
                                 select new ClothesMetaslotInfo()
                                 {
                                     DataId = metaslotData.Id,
                                     MetastyleDataIds = (from s in metaslotData.Metastyles
                                                         select s.Id).ToArray()
                                 }).ToArray()
                });

                foreach (var metaslot in customClothes.MetaslotList)
                {
                    // Only metaslots saved with a colour are reapplied. StoreClothes stores null
                    // when the entity had no colour for a metastyle, so those slots get no
                    // ChangeActiveMetastyle call here.
                    if (metaslot.Color == null)
                        continue;

                    clothesEntity.GetComponent<ClothesEntity>().ChangeActiveMetastyle(metaslot.ActiveMetastyleDataId, metaslot.Color.Value);
                }
            }

            #endregion

            #region Load Look

            // Takes a snapshot of the composite inventory after all three garment loads, so stored
            // looks can match atelier, studio and custom ids.
            var clothes = clothesInventory.Items.Select(x => x.ClothesInfo).ToArray();
            WardrobeLookInventoryEntity.ClearLooks();
            foreach (var look in localStoreService.UserData.LookList)
            {
                WardrobeLookInventoryEntity.AddLook(look, clothes);
            }

            // When no unpublished look exists, a default unpublished look with a fixed figure data
            // id is added to the look inventory only; it is not written to LookList.
            if (WardrobeLookInventoryEntity.CurrentWardrobeLook == null)
            {
                var lookInfo = new WardrobeLookInfo()
                {
                    DataId = "Figures/Figure58",
                    Published = false
                };

                WardrobeLookInventoryEntity.AddLook(lookInfo, clothes);
            }

            #endregion

            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// Completes at once without emitting any value.
        /// </summary>
        public IObservable<Unit> LoadMakeUpModel()
        {
            return Observable.Empty<Unit>();
        }

        public IObservable<LookEntity> StoreLook(LookEntity look)
        {
            // Each failed check is logged and returned as an error stream instead of being thrown,
            // so callers receive it in OnError.
            if (look == null)
            {
                Debug.LogError("Look not selected");
                return Observable.Throw<LookEntity>
                        (new NullReferenceException("Look not selected"));
            }

            var lookEntity = look.GetComponent<LookEntity>();
            if (lookEntity == null)
            {
                Debug.LogError("Look is not " + typeof(LookEntity).Name);
                return Observable.Throw<LookEntity>
                        (new NullReferenceException("Look is not " + typeof(LookEntity).Name));
            }

            if (lookEntity.LookInfo == null)
            {
                Debug.LogError(typeof(LookInfo).Name + " not found");
                return Observable.Throw<LookEntity>
                    (new NullReferenceException(typeof(LookInfo).Name + " not found"));
            }

            // A look that is not in storage yet is appended as itself: its own info, with its id
            // and face, is the new entry.
            var storedLook = localStoreService.UserData.LookList.FirstOrDefault(x => x.Id == look.LookInfo.Id);
            if (storedLook == null)
            {
                storedLook = (WardrobeLookInfo)lookEntity.LookInfo;

                localStoreService.UserData.LookList = localStoreService.UserData.LookList.Add(storedLook);
            }

            // Stored ids are replaced, not merged, and duplicates by long value are dropped: ids
            // 3, 3, 7 are saved as 3, 7.
            storedLook.ClothesIds = storedLook.ClothesIds.Clear();
            storedLook.ClothesIds = storedLook.ClothesIds.AddRange(
                lookEntity.GetClothesIds().Distinct(x => x.GetLong()).ToArray());

            // Records the data id and slot index of each composite-inventory garment worn in the
            // look. Worn ids with no garment in the inventory get no entry.
            storedLook.SlotOrderList = (from clothes in clothesInventory.Items
                                        where storedLook.ClothesIds.Contains(clothes.ClothesInfo.Id)
                                        select new LookSlotOrder()
                                        {
                                            ClothesDataId = clothes.Data.Id,
                                            Index = clothes.Data.SlotIndex
                                        }).ToArray();

            // Storage is saved before the rebuild. The stream then emits the caller's lookEntity,
            // not an entity rebuilt by LoadModel.
            localStoreService.Save();
            return LoadModel().Do(_ => { }).Select(x => lookEntity);
        }
        public IObservable<Unit> PublishLook(LookEntity lookEntity)
        {
            // Publishing adds a separate copy: the source look stays in LookList, and the copy
            // gets its own id with Published set.
            var info = lookEntity.LookInfo as WardrobeLookInfo;

            // LastId++ uses the current counter and then increments it, so a counter at 12 gives
            // id 12 and leaves 13. PublishTime is local time from DateTime.Now.
            var wardrobeLookInfo = new WardrobeLookInfo()
            {
                Id = new Id(localStoreService.UserData.LastId++),
                Published = true,
                PublishTime = DateTime.Now,
                Face = info.Face,
                EvaluationMark = info.EvaluationMark,
                ClothesIds = info.ClothesIds.Distinct(x => x.GetLong()).ToArray(),
                DataId = lookEntity.Data.Id,
                EyeColor = info.EyeColor,
                ClothesIdList = info.ClothesIdList.ToArray(),
                Liked = info.Liked,
                LookId = info.LookId,
                Likes = info.Likes,
                SlotOrderList = (from clothes in clothesInventory.Items
                                 where info.ClothesIds.Contains(clothes.ClothesInfo.Id)
                                 select new LookSlotOrder()
                                 {
                                     ClothesDataId = clothes.Data.Id,
                                     Index = clothes.Data.SlotIndex
                                 }).ToArray(),
                Sold = info.Sold,
                UnpublishTimeLimit = info.UnpublishTimeLimit
            };

            var clothesInfos = clothesInventory.Items.Select(o =>
                o.GetComponent<ClothesEntity>().ClothesInfo).ToArray();
            var lookEntityNew = ModelUtility
                .CreateLookEntity<LookEntity>(null, lookEntity.Data, wardrobeLookInfo, clothesInfos)
                .GetComponent<LookEntity>();

            // The copy is appended at the end. Past fifty entries, the look at index 0 is dropped,
            // whether published or not, and only one is dropped per call.
            localStoreService.UserData.LookList = localStoreService.UserData.LookList.Add(wardrobeLookInfo);
            if (localStoreService.UserData.LookList.Length > MAX_LOOK_COUNT)
            {
                var firstLook = localStoreService.UserData.LookList[0];
                localStoreService.UserData.LookList =
                    localStoreService.UserData.LookList.Remove(firstLook);
            }

            localStoreService.UserData.Save();
            // Returns LoadModel's stream directly, so it emits one Unit after the rebuild.
            return LoadModel();
        }

        public IObservable<Unit> DeleteLook(Id lookId)
        {
            // An unknown id removes nothing, yet storage is still saved and the model reloaded.
            var storedLook = localStoreService.UserData.LookList.FirstOrDefault(x => x.Id == lookId);

            if (storedLook != null)
            {
                localStoreService.UserData.LookList = localStoreService.UserData.LookList.Remove(storedLook);
            }

            localStoreService.UserData.Save();

            return LoadModel().Do(_ => { }).Select(x => Unit.Default);
        }

        /// <summary>
        /// Removes the custom garment from storage; looks that wore it find it no more and leave its
        /// slot empty. An unknown id removes nothing, but storage is still saved and the model reloaded.
        /// </summary>
        public IObservable<Unit> DeleteClothes(Id clothesId)
        {
            // Custom garments store a plain long id, so the Id is compared through GetLong.
            var storedClothes = localStoreService.UserData.CustomClothesList.FirstOrDefault(x => x.Id == clothesId.GetLong());
            if (storedClothes != null)
                localStoreService.UserData.CustomClothesList = localStoreService.UserData.CustomClothesList.Remove(storedClothes);
            localStoreService.UserData.Save();
            return LoadModel().Do(_ => { }).Select(x => Unit.Default);
        }

        public IObservable<Unit> StoreClothes(ClothesEntity clothesEntity, bool needCopy = true)
        {
            // Every metaslot needs a non-empty active metastyle. With 3 metaslots and active ids
            // a, empty, c, only two count; 2 differs from 3, so the call errors with
            // IllegalArgument and stores nothing.
            var metastyleIds = clothesEntity.ActiveMetastyleIds.Where(x => !string.IsNullOrEmpty(x)).ToArray();
            if (clothesEntity.ClothesInfo.Metaslots.Length != metastyleIds.Length)
            {
                return Observable.Throw<Unit>(new RequestErrorException(RequestError.IllegalArgument));
            }

            var metaslotInfoList = new List<ClothesMetaslotInfo>();
            // Each active id must belong to one of the garment's data metaslots, and that
            // metaslot's id becomes DataId. The colour comes from the dictionary when present and
            // is otherwise left null.
            foreach (var activeMetastyleId in clothesEntity.ActiveMetastyleIds)
            {
                metaslotInfoList.Add(new ClothesMetaslotInfo()
                {
                    DataId =
                        clothesEntity.Data.Metaslots.FirstOrDefault(x => x.Metastyles.Any(m => m.Id == activeMetastyleId))
                            .Id,
                    ActiveMetastyleDataId = activeMetastyleId,
                    Color = clothesEntity.ActiveMetaslyleIdColorDict.ContainsKey(activeMetastyleId)
                        ? (Color?)clothesEntity.ActiveMetaslyleIdColorDict[activeMetastyleId]
                        : null
                });
            }

            // With needCopy, the styling is saved as a new custom garment. Otherwise it overwrites
            // the stored garment whose id matches the entity's.
            if (needCopy)
            {
                var customClothes = new CustomClothes()
                {
                    Id = localStoreService.UserData.LastId++,
                    DataId = clothesEntity.Data.Id,
                    MetaslotList = metaslotInfoList.ToArray()
                };

                localStoreService.UserData.CustomClothesList = localStoreService.UserData.CustomClothesList.Add(customClothes);

                // The caller's entity now carries the new stored id, so a later call with needCopy
                // false updates this copy.
                clothesEntity.ClothesInfo.Id =  new Id(customClothes.Id);

                // When the oldest garment is dropped, each look wearing it is removed from both
                // the look inventory and LookList, so no stored look keeps its id.
                if (localStoreService.UserData.CustomClothesList.Length > MAX_CUSTOM_CLOTHES_COUNT)
                {
                    var firstClothes = localStoreService.UserData.CustomClothesList[0];
                    foreach (var look in localStoreService.UserData.LookList.Where(x => x.ClothesIds.Contains(new Id(firstClothes.Id))))
                    {
                        WardrobeLookInventoryEntity.RemoveLook(look.Id);
                    }

                    localStoreService.UserData.CustomClothesList = localStoreService.UserData.CustomClothesList.Remove(firstClothes);

                    localStoreService.UserData.LookList = localStoreService.UserData.LookList.RemoveAll(x => x.ClothesIds.Contains(new Id(firstClothes.Id)));
                }

                localStoreService.UserData.Save();

                return LoadModel().Do(_ => { }).Select(x => Unit.Default);
            }
            else
            {
                var customClothes =
                    localStoreService.UserData.CustomClothesList.FirstOrDefault(
                        x => x.Id == clothesEntity.ClothesInfo.Id.GetLong());
                // With no stored garment for that id, the stream completes without a value, and
                // nothing is saved or reloaded.
                if (customClothes == null)
                    return Observable.Empty<Unit>(Unit.Default);

                // Replaces the metaslot list in place; the stored id and data id stay unchanged.
                customClothes.MetaslotList = metaslotInfoList.ToArray();

                localStoreService.UserData.Save();

                return LoadModel().Do(_ => { }).Select(x => Unit.Default);
            }
        }

        public bool HasLook(IEntity entity)
        {
            // True when some look in the look inventory returns this entity from Entity().
            return WardrobeLookInventoryEntity.Items.Any(x => x.Entity() == entity);
        }
    }
}
