/*
 * Builds a look's view hierarchy: a root LookEntityView, a stretched "Figure" child under an
 * EvaluationLookRoot, the face and a FacePrefab instance inside it, and then one game object per
 * item. The public overloads fill in a centred pivot and the look's own pinned clothes before
 * reaching the full builder. The builder merges the figure's default clothes with the pinned ones
 * by slot, and it passes that set to every item and to LookEntityView.Init. If a look has no
 * usable face yet, one is generated and written back into its LookInfo. ReleaseFromCache destroys
 * the built view.
 */
using System.Linq;
using LanneLin;
using UI;
using UI.Room;
using UnityEngine;
using UnityEngine.UI;
using Model;

namespace Services
{
    [Service(typeof(LookCreationService))]
    public class LookCreationService : Service
    {
        public FaceView FacePrefab;

        [SerializeField]
        private Transform lookRoot;

        [SerializeField]
        public ItemManager ItemManager;

        private void Start() {
            if (!lookRoot) {
                lookRoot = transform;
            }
        }

        /// <summary>
        /// The root comes from a copy of prefab when one is given; otherwise it is a new empty
        /// "Look" object. Either way it gets a RectTransform.
        /// </summary>
        public LookEntityView CreateLookGameObject(LookEntity lookEntity, Vector2 pivot, ClothesData[] pinClothes = null, LookEntityView prefab = null)
        {
            // A null pinClothes is treated as no pinned clothes, which keeps the LINQ steps below
            // from throwing.
            if (pinClothes == null) {
                pinClothes = new ClothesData[0];
            }
            var figureData = lookEntity.Data;

            LookEntityView lookGo;
            if (prefab != null) {
                lookGo = Instantiate(prefab).GetComponent<LookEntityView>();
            } else {
                lookGo = new GameObject("Look", typeof (LookEntityView)).GetComponent<LookEntityView>();
            }
            lookGo.gameObject.GetOrAddRectTransform();

            // Every item object is created against this rectangle, built from the figure sprite's
            // offset and size.
            var rect = new Rect(figureData.Sprite.Offset.x, figureData.Sprite.Offset.y, figureData.Sprite.Size.x,
                figureData.Sprite.Size.y);

            var figureGO = CreateFigure(figureData, lookGo, lookEntity);

            var figureRectTransform = figureGO.transform.GetComponent<RectTransform>();
            figureRectTransform.pivot = pivot;

            // A default item survives only if no pinned item uses its slot. For example, defaults
            // on slots A and B with one pinned item on B give the default for A plus the pinned B
            // item. Pinned items are never filtered, so two pinned items on one slot both stay.
            var figureDefaultSlots = figureData.DefaultClothes.Select(x => x.UseSlot).Distinct().ToArray();
            var pinSlots = pinClothes.Select(x => x.UseSlot).ToArray();
            var onlyFigureDefaultSlots = figureDefaultSlots.Except(pinSlots).ToArray();
            var figureDefaultClothesOnly = figureData.DefaultClothes.Where(x => onlyFigureDefaultSlots.Contains(x.UseSlot)).ToArray();
            var allPinClothes = figureDefaultClothesOnly.Concat(pinClothes).ToArray();
            foreach (var itemEntity in lookEntity.Items)
            {
                var slotItemGO = itemEntity.CreateGameObject(allPinClothes, rect);

                slotItemGO.transform.SetParent(figureGO.transform);
            }


            var look = lookGo.GetComponent<LookEntityView>() ??
                       lookGo.GetComponentInChildren<LookEntityView>();
            // Init receives the same merged clothes set that the items were built with.
            look.Init( lookEntity,allPinClothes);

            return look;
        }

        /// <summary>
        /// Builds the face from the look's stored data, or, with none or one Deserialize rejects,
        /// generates a random one and writes it back into LookInfo, so later builds of the same
        /// look get the same face.
        /// </summary>
        private GameObject CreateFigure(FigureData figureData, LookEntityView lookGo, LookEntity lookEntity)
        {
            string faceSerialized = lookEntity.LookInfo.Face;
            LanneLin.Face face = null;
            if (!string.IsNullOrEmpty(faceSerialized))
            {
                face = LanneLin.FaceFactory.Deserialize(faceSerialized, ItemManager, false);
            }
            // Unity's bool conversion is false both for null and for a destroyed Face. That covers
            // an empty string and a face that Deserialize rejects.
            if (!face)
            {
                var builder = new FaceFactory();
                // A generated face always uses the first entry of ItemManager.Face.
                // Random.Range(0,3) with int arguments picks an eye colour index of 0, 1 or 2.
                face = builder.CreateFace(ItemManager.Face[0], false, 0)
                    .AddItem(ItemManager.Nose.Random(), FaceParts.Nose)
                    .AddItem(ItemManager.Eyes.Random(), FaceParts.Eyes)
                    .ChangeColor(FaceParts.Eyes, Random.Range(0,3))
                    .AddItem(ItemManager.Eyebrows.Random(), FaceParts.Eyebrows)
                    .AddItem(ItemManager.Lips.Random(), FaceParts.Lips)
                    .Finish();
                // Saving the face and eye colour back into LookInfo makes later builds of the same
                // look take the deserialize path and get the same face.
                lookEntity.LookInfo.Face = FaceFactory.Save(face, ItemManager);
                lookEntity.LookInfo.EyeColor = face.Eyes.Color;
            }

            var figureGO = new GameObject("Figure", typeof (RectTransform));
            const float half = 0.5f;
            (figureGO.transform as RectTransform).pivot = Vector2.one * half;
            (figureGO.transform as RectTransform).anchorMin = Vector2.zero;
            (figureGO.transform as RectTransform).anchorMax = Vector2.one;
            (figureGO.transform as RectTransform).sizeDelta = Vector2.zero;
            // Reuses an existing EvaluationLookRoot if the root has one, or adds one to the root
            // itself. Passing false keeps the stretch anchors set above relative to the new
            // parent.
            figureGO.transform.SetParent((lookGo.GetComponentInChildren<EvaluationLookRoot>() ?? lookGo.gameObject.AddComponent<EvaluationLookRoot>()).transform, false);

            // A stored eye colour is applied on top of the deserialized face, so LookInfo's value
            // decides the colour the face ends up with.
            if (lookEntity.LookInfo.EyeColor != null) {
                var builder = new FaceFactory();
                builder
                    .Replace(face)
                    .ChangeColor(FaceParts.Eyes, lookEntity.LookInfo.EyeColor.Value);
            }
            face.transform.SetParent(figureGO.transform, false);
            // The figure blinks: FacePrefab's animator switches the eye frames drawn over the face.
            Instantiate(FacePrefab, figureGO.transform).Init(figureData);
            return figureGO;
        }

        /// <summary>
        /// This overload uses the look's own PinnedClothes, and the overload below adds a centred
        /// pivot of (0.5, 0.5).
        /// </summary>
        public LookEntityView CreateLookGameObject(LookEntity lookEntity, LookEntityView prefab = null)
        {
            return CreateLookGameObject(lookEntity, lookEntity.PinnedClothes, prefab);
        }

        private LookEntityView CreateLookGameObject(LookEntity lookEntity, ClothesData[] pinClothes,
            LookEntityView prefab = null)
        {
            return CreateLookGameObject(lookEntity, Vector2.one/2, pinClothes, prefab);
        }

        /// <summary>
        /// Despite its name this destroys the view outright; Unity's bool check skips a null or
        /// already-destroyed view.
        /// </summary>
        public void ReleaseFromCache(LookEntityView lookView)
        {
            if (lookView)
            {
                Destroy(lookView.gameObject);
            }
        }
    }
}
