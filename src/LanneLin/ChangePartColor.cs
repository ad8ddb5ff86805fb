/*
 * Tints one slot of the editor's face with Colors[Color], then advances Color to the next entry
 * and wraps to 0 at the end. With three colours, the first press uses entry 1, then 2, then 0.
 */
using System;
using UnityEngine;

namespace LanneLin {
    public class ChangePartColor : MonoBehaviour {
        [SerializeField] private FaceEditor faceEditor;
        [SerializeField] private FaceParts slot;
        public Color[] Colors;
        public Int32 Color = 1;

        private void Start() {
        }

        public void Replace() {
            FaceFactory factory = new FaceFactory();
            faceEditor.Face = factory
                .Replace(faceEditor.Face)
                .ChangeColor(slot, Colors[Color])
                .Finish();

            Color++;
            if (Color == Colors.Length) {
                Color = 0;
            }
        }
    }
}
