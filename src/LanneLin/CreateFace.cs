/*
 * Builds a face with a random nose, eyes, eyebrows and lips, including an eye tint, and parents it
 * under parent. For a new face, index picks both the FaceItem and the part variant, and it steps
 * 0, 1, 2, 0 after each call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanneLin {
    public class CreateFace : MonoBehaviour {
        public RectTransform    parent;
        public ItemManager      ItemManager;
        public Face             face;
        public Int32            index;
        public Boolean          isFullFace;

        public void Create() {
            FaceFactory factory = new FaceFactory();
            // With a face already set, its four parts are swapped for new random ones while its
            // body and variant stay. Only an empty field starts a new face.
            if (face) {
                factory.Replace(face);
            }
            else {
                factory.CreateFace(ItemManager.Face[index], isFullFace, index);
            }

            // Eyes are tinted right after they are added, because ChangeColor acts on whatever
            // part occupies the slot. Range(0, 3) picks 0 to 2, recorded in Eyes.Color.
            face = factory
                .AddItem(ItemManager.Nose.Random(), FaceParts.Nose)
                .AddItem(ItemManager.Eyes.Random(), FaceParts.Eyes)
                .ChangeColor(FaceParts.Eyes, UnityEngine.Random.Range(0, 3))
                .AddItem(ItemManager.Eyebrows.Random(), FaceParts.Eyebrows)
                .AddItem(ItemManager.Lips.Random(), FaceParts.Lips)
                .Finish();

            face.transform.SetParent(parent, false);

            index++;
            if (index == 3) {
                index = 0;
            }
        }
    }
}
