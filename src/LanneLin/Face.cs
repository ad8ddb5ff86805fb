/*
 * Holds the state of one built face: the body sprite root, the four part slots and the variant
 * index that FaceFactory reads and rewrites.
 */
using System;
using UnityEngine;

namespace LanneLin {
    public class Face : MonoBehaviour {
        public Rect             FaceRect;
        public RectTransform    Root;
        public PartInfo         Eyes;
        public PartInfo         Nose;
        public PartInfo         Lips;
        public PartInfo         Eyebrows;
        /// <summary>
        /// Variant index into each part's Items list. Callers of CreateFace pass the same number as
        /// the FaceItem index.
        /// </summary>
        public Int32            ItemIndex;
        public FaceItem         Item;
        public Boolean          IsFace;

        [Serializable]
        public class PartInfo {
            public RectTransform    transform;
            public Item             item;
            /// <summary>
            /// Null until the part is tinted.
            /// </summary>
            public Color?           Color;
        }

        public PartInfo GetAtSlot(FaceParts faceParts) {
            switch (faceParts) {
                case FaceParts.Nose:
                    return Nose;
                case FaceParts.Eyes:
                    return Eyes;
                case FaceParts.Lips:
                    return Lips;
                case FaceParts.Eyebrows:
                    return Eyebrows;
                default:
                    throw new ArgumentOutOfRangeException("faceParts", faceParts, null);
            }
        }
    }
}
