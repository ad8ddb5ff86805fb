/*
 * Swaps the editor face's body sprites for the FaceItem at Color, and Color also becomes the
 * variant index for every part. It then advances Color through 1, 2, 0 and round again.
 */
using System;
using UnityEngine;

namespace LanneLin {
    public class ChangeBodyColor : MonoBehaviour {
        [SerializeField] private FaceEditor faceEditor;
        public Int32 Color = 1;

        public void Replace() {
            FaceFactory factory = new FaceFactory();
            faceEditor.Face = factory
                .Replace(faceEditor.Face)
                .ChangeBodyColor(faceEditor.ItemManager.Face[Color], Color)
                .Finish();

            Color++;
            if (Color == 3) {
                Color = 0;
            }
        }
    }
}
