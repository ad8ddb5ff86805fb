/*
 * Builds one user entity per profile, each with a look inventory and a clothes inventory as
 * children. The clothes inventories are registered in a composite, so ClothesInventory shows every
 * user's clothes as one list. UpdateUsers rebuilds everything from scratch.
 */
using UnityEngine;
using Protocol;

namespace Model
{
    public abstract class CommonUserInventoryEntity : Inventory<UserEntity>
    {
        [FromThis] private IEntity entity;
        CompositeInventory<ClothesEntity> clothesInventory = new CompositeInventory<ClothesEntity>();

        protected CommonUserInventoryEntity()
        {
        }
        [InspectedProperty]
        public IInventory<ClothesEntity> ClothesInventory
        {
            get
            {
                return clothesInventory;
            }
        }
        protected void UpdateUsers(UserProfileInfo[] profiles)
        {
            entity.RemoveAllChildren();
            // The composite is cleared along with the children, so it does not keep inventories
            // that were removed.
            clothesInventory.Clear();

            foreach (var profile in profiles)
            {
                var userEntity = ModelUtility.CreateEntity<UserEntity, DataObject>(entity, null);
                ModelUtility.CreateEntity<UserLookInventoryEntity, DataObject>(userEntity, null);
                var userClothesInventoryEntity = ModelUtility.CreateEntity<UserClothesInventoryEntity, DataObject>(userEntity, null);
                // Each Add raises the composite's Changed once per user.
                clothesInventory.Add(userClothesInventoryEntity);

                userEntity.GetComponent<UserEntity>().ProfileInfo = profile;
            }
        }
    }
}
