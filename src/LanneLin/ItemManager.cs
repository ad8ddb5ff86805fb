/*
 * Serializable catalogue of face bodies and parts. Each part Item holds one ItemDesc per variant,
 * chosen by Face.ItemIndex, and each ItemDesc may carry a mask sprite with a tint palette.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanneLin {
    [Serializable]
    public class ItemDesc {
        public SpriteInfo   SpriteInfo;
        public ItemMask     ItemMask;
    }

    [Serializable]
    public class SpriteInfo {
        /// <summary>
        /// Sibling index the part gets under the face root when FaceFactory.Finish sorts the parts.
        /// </summary>
        public Int32    DrawOrder;
        /// <summary>
        /// Placed relative to the body's rect, with y measured from the top.
        /// </summary>
        public Rect     ItemRect;
        public Sprite   Sprite;
    }

    [Serializable]
    public class ItemMask {
        public SpriteInfo SpriteInfo;
        public Color[] PossibleColors;
    }

    [Serializable]
    public class Item {
        public List<ItemDesc> Items = new List<ItemDesc>();
    }

    [Serializable]
    public class FaceItem {
        public ItemDesc Face;
        public ItemDesc Figure;
    }

    [Serializable]
    public class ItemManager : MonoBehaviour {
        public List<FaceItem> Face = new List<FaceItem>();
        public List<Item> Eyes = new List<Item>();
        public List<Item> Nose = new List<Item>();
        public List<Item> Lips = new List<Item>();
        public List<Item> Eyebrows = new List<Item>();
    }
}
