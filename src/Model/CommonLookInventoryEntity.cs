/*
 * Keeps looks as child entities of the host entity. AddLook resolves FigureData by the look's data
 * id, and ModelUtility builds the look entity together with the given clothes. The abstract
 * OnAddLook hook then runs before the look is returned. UpdateLooks replaces all children, while
 * UpdateLook removes one look by id and adds it again.
 */
using System;
using UnityEngine;
using System.Linq;
using Protocol;

namespace Model
{
    public abstract class CommonLookInventoryEntity<T> : Inventory<T> where T : Part
    {
        [FromRegistry] private IDataService dataService;
        [FromThis] private IEntity entity;

        #region Methods

        public void UpdateLooks(LookInfo[] lookInfo, ClothesInfo[] clothesInfo)
        {
            ClearLooks();
            AddLooks(lookInfo, clothesInfo);
        }

        public void AddLooks(LookInfo[] lookInfo, ClothesInfo[] clothesInfo)
        {
            foreach (var look in lookInfo)
            {
                this.AddLook(look, clothesInfo);
            }
        }

        /// <summary>
        /// Add Look (and AddClothess)
        /// </summary>
        /// <returns>Созданный Лук</returns>
        public LookEntity AddLook(LookInfo look, ClothesInfo[] clothesInfo)
        {
            var lookData = dataService.GetData<FigureData>(look.DataId);
            var lookEntity = ModelUtility.CreateLookEntity<T>(entity, lookData, look, clothesInfo);
            // The hook runs before the look is returned, so subclass work is done by the time the
            // caller gets it.
            OnAddLook(lookEntity.GetComponent<LookEntity>());
            return lookEntity.GetComponent<LookEntity>();
        }

        /// <summary>
        /// AddClothes после вызова метода AddLook
        /// </summary>
        protected abstract void OnAddLook(LookEntity lookEntity);

        public void ClearLooks()
        {
            // This removes every child of the host, not only looks.
            this.entity.RemoveAllChildren();
        }

        /// <summary>
        /// Если Look не найден - сработает Exception
        /// </summary>
        public LookEntity UpdateLook(LookInfo look, ClothesInfo[] clothesInfo)
        {
            RemoveLook(look.Id);
            return AddLook(look, clothesInfo);
        }

        public void RemoveLook(Id look)
        {
            LookEntity lookEntity = GetLookEntity(look);
            entity.RemoveChild(lookEntity.GetComponent<IEntity>());
        }

        private LookEntity GetLookEntity(Id lookId)
        {
            // Each child is expected to carry a LookEntity with LookInfo, since the match reads
            // LookInfo.Id directly.
            return entity.Children.Select(o => o.GetComponent<LookEntity>()).FirstOrDefault(o => o.LookInfo.Id == lookId);
        }

        private LookEntity GetLookEntity(LookInfo look)
        {
            return GetLookEntity(look.Id);
        }

        #endregion
    }
}
