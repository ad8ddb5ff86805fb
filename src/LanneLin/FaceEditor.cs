using System;
using System.Linq;
using AppodealAds.Unity.Api;
using Protocol;
using Services;
using UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LanneLin {
    /// <summary>
    /// Screen state that loads the current look's face code on entry, or builds a face from the
    /// first item of each list when none loads. It re-applies the saved eye tint, then writes the
    /// code and tint back on exit. The Face setter keeps a single face alive under faceRoot.
    /// </summary>
    public class FaceEditor : UIStateComponent {
        [SerializeField]
        private Transform faceRoot;

        [FromRegistry]
        private CurrentLookService currentLookService;

        [FromRegistry]
        private LookCreationService lookCreationService;

        private Face _face;
        public Face Face {
            get { return this._face; }
            // Assigning a different face destroys the old one. The value is reparented under
            // faceRoot at once; null (a code Deserialize rejects) leaves no face, so OnEnter
            // builds the default one.
            set {
                if (this._face && this._face != value) {
                    Object.Destroy(this._face.gameObject);
                }
                this._face = value;
                if (value) {
                    this._face.transform.SetParent(this.faceRoot, false);
                }
            }
        }

        /// <summary>
        /// Part catalogue taken from lookCreationService. Save and Deserialize index into its
        /// lists, so the order of those lists defines the saved codes.
        /// </summary>
        public ItemManager ItemManager { get { return this.lookCreationService.ItemManager; } }

        #region UiStateComponent implementation

        public override void OnEnter() {
            base.OnEnter();

            // Shows an Appodeal ad with the same argument that OnExit passes to hide.
            Appodeal.show(16);

            LookInfo lookInfo = this.currentLookService.CurrentWardrobeLook.LookInfo;
            String faceInfo = lookInfo.Face;
            if (!String.IsNullOrEmpty(faceInfo)) {
                // The stored code holds no colours, so the eye tint is restored separately below.
                this.Face = FaceFactory.Deserialize(faceInfo, this.ItemManager, true);
            }

            // The factory is pointed at whichever face ends up current, so the eye tint below
            // lands on it in both branches.
            FaceFactory factory = new FaceFactory();
            if (this.Face) {
                factory.Replace(this.Face);
            }
            else {
                this.Face = factory
                    .CreateFace(this.ItemManager.Face[0], true, 0)
                    .AddItem(this.ItemManager.Nose.First(), FaceParts.Nose)
                    .AddItem(this.ItemManager.Eyes.First(), FaceParts.Eyes)
                    .AddItem(this.ItemManager.Eyebrows.First(), FaceParts.Eyebrows)
                    .AddItem(this.ItemManager.Lips.First(), FaceParts.Lips)
                    .Finish();
            }

            // When the eye variant has a mask, the Color overload reuses an existing eye mask
            // child or creates one. It records the tint in Eyes.Color so that OnExit saves it
            // again.
            if (lookInfo.EyeColor != null) {
                factory.ChangeColor(FaceParts.Eyes, currentLookService.CurrentWardrobeLook.LookInfo.EyeColor.Value);
            }
        }

        public override void OnExit() {
            Appodeal.hide(16);

            base.OnExit();
            // Writes the face code and eye tint back into the current look. Eyes.Color holds the
            // tint ChangeColor last applied.
            LookInfo lookInfo = this.currentLookService.CurrentWardrobeLook.LookInfo;
            lookInfo.Face = FaceFactory.Save(this.Face, this.ItemManager);
            lookInfo.EyeColor = this.Face.Eyes.Color;
        }
        #endregion
    }
}
