/*
 * Cycles one face slot to the next item in that slot's ItemManager list, wrapping from the last
 * item back to the first, and rebuilds that part on the editor's current face in place through
 * FaceFactory.
 */
using System;
using System.Collections.Generic;
using LanneLin;
using UnityEngine;

public class ChangePart : MonoBehaviour {
    public FaceParts    TargetFacePart;
    public FaceEditor   FaceEditor;
    public ItemManager  ItemManager { get { return FaceEditor.ItemManager; } }
    public Face         Face        { get { return FaceEditor.Face; } }

    private List<Item> GetItems() {
        switch (this.TargetFacePart) {
            case FaceParts.Nose :
                return this.ItemManager.Nose;
            case FaceParts.Eyes :
                return this.ItemManager.Eyes;
            case FaceParts.Lips :
                return this.ItemManager.Lips;
            case FaceParts.Eyebrows :
                return this.ItemManager.Eyebrows;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Does nothing while the editor has no face. An item not found in the list makes IndexOf
    /// return -1, and the increment turns that into 0, the first item. With three items, index 2
    /// wraps to 0.
    /// </summary>
    public void Toggle() {
        if (!this.Face) {
            return;
        }

        Face.PartInfo partInfo = this.Face.GetAtSlot(this.TargetFacePart);
        List<Item> items = this.GetItems();
        int index = items.IndexOf(partInfo.item);
        if (index == items.Count - 1) {
            index = 0;
        }
        else {
            index++;
        }

        Item item = items[index];
        FaceFactory factory = new FaceFactory();
        factory.Replace(this.Face).AddItem(item, this.TargetFacePart).Finish();
    }
}
