/*
 * User part holding the profile and the look and clothes inventories. It picks up the inventories
 * through child add and remove notifications instead of creating them. Setting ProfileInfo pushes
 * the profile's clothes and looks into both inventories, so both children must already be attached
 * before a profile is assigned.
 */
using Protocol;

namespace Model {
  [FactoryAttribute]
  [System.Common.Aggregate(typeof(Entity))]
  public class UserEntity : Part, IChildChangedNotifiy, IPartInterface {
    [InspectedProperty] private UserProfileInfo profile;

    [InspectedProperty] private UserLookInventoryEntity userLookInventoryEntity;
    [InspectedProperty] private UserClothesInventoryEntity userClothesInventoryEntity;

    public UserClothesInventoryEntity UserClothesInventoryEntity {
      get { return userClothesInventoryEntity; }
    }

    public UserLookInventoryEntity UserLookInventoryEntity {
      get { return userLookInventoryEntity; }
    }
    
    public void OnChildChanged(IEntity child, bool added) {
      if (added) {
        OnChildAdded(child);
      } else {
        OnChildRemoved(child);
      }
    }
    
    public void OnChildAdded(IEntity modelEntity) {
      // Each new child is offered to both fields, and a field is set only when the child carries
      // that component type.
      this.SetToVariable(modelEntity, ref userLookInventoryEntity);
      this.SetToVariable(modelEntity, ref userClothesInventoryEntity);
    }
    
    public void OnChildRemoved(IEntity modelEntity) {
      this.RemoveFromVariable(modelEntity, ref userLookInventoryEntity);
      this.RemoveFromVariable(modelEntity, ref userClothesInventoryEntity);
    }
    
    public UserProfileInfo ProfileInfo {
      get { return profile; }
      set {
        profile = value;
        UpdateProfile();
      }
    }

    private void UpdateProfile() {
      userClothesInventoryEntity.UpdateClothes(profile.Clothes);
      // Looks are given the profile's clothes list along with the looks.
      userLookInventoryEntity.UpdateLooks(profile.Looks, profile.Clothes);
    }

    public LookEntity UpdateLook(LookInfo look) {
      // A profile must be set first, because profile.Clothes is read here.
      return userLookInventoryEntity.UpdateLook(look, profile.Clothes);
    }
  }
}
