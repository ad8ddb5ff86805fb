/*
 * Test controls for the face code. Save writes CreateFace's face code into a Text, Deserialize
 * rebuilds that text into one new face for each CreateFace, and DeleteFace destroys every child of
 * both parents.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace LanneLin {
    public class SaveFace : MonoBehaviour {
        public  CreateFace  CreateFace;
        public  CreateFace  CreateFace2;
        public  Text        serializedLine;
        public  ItemManager ItemManager;

        public void Save() {
            serializedLine.text = FaceFactory.Save(CreateFace.face, ItemManager);
        }

        /// <summary>
        /// CreateFace.face is not cleared here, but a destroyed face tests false once destruction
        /// completes, so the next Create builds a new face.
        /// </summary>
        public void DeleteFace() {
            foreach (Transform t in CreateFace.parent) {
                Object.Destroy(t.gameObject);
            }

            foreach (Transform t in CreateFace2.parent) {
                Object.Destroy(t.gameObject);
            }
        }

        public void Deserialize()
        {
            Face face = FaceFactory.Deserialize(serializedLine.text, ItemManager, true);
            if (face) {
                CreateFace.face = face;
                CreateFace.face.transform.SetParent(CreateFace.parent, false);
            }

            // The text is parsed a second time because one face object can have only one parent.
            Face secondFace = FaceFactory.Deserialize(serializedLine.text, ItemManager, true);
            if (secondFace)
            {
                CreateFace2.face = secondFace;
                CreateFace2.face.transform.SetParent(CreateFace2.parent, false);
            }
        }
    }
}
