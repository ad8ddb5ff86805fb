/*
 * A selectable garment tile in the workshop: it shows a garment view in Container and, when
 * clicked, resets the workshop's current garment and hands it a fresh garment built from this
 * tile's template. InitDefault builds the shown garment from the data alone, with each metaslot
 * set to its main metastyle, or its first, in white.
 */
using System.Linq;
using Model;
using UI.General.Buttons;
using UnityEngine;
using Protocol;
using Utils;

namespace UI.Atelier
{
    public class ClothesViewItem : MonoBehaviour
	{
		[SerializeField]
		private Vector3 _viewScale = new Vector3(1f, 1f, 1f);
        public RectTransform Container;

		private WorkshopView _workshop;
        private ClothesEntity _clothesEntity;
		private ButtonWithEvent button;

		private void Awake ()
		{
			// The button is fetched or added in Awake, which runs before OnEnable subscribes to
			// it.
			button = gameObject.GetOrAddComponent<ButtonWithEvent>();
		}

		private void OnEnable()
		{
			button.JustClicked += OnClicked;
		}

		private void OnDisable()
		{
			button.JustClicked -= OnClicked;
		}

		private void OnClicked()
		{
            // An edited garment that is left for another one goes back to how it was picked.
            _workshop.ResetClothes();
            // Each pick starts a new garment from a copy of the template, which stays as the data has it.
            _workshop.ClothesEntity = ModelUtility.CreateClothesEntity<ClothesEntity>(null, _clothesEntity.Data, ((WardrobeClothesInfo)_clothesEntity.ClothesInfo).Copy());
		}

        public void Init(WorkshopView workshop, ClothesEntity clothesEntity)
		{
            _clothesEntity = clothesEntity;
            _workshop = workshop;
			Init(_clothesEntity);
		}

		public void InitDefault(WorkshopView workshop, ClothesEntity clothesEntity)
		{
            _workshop = workshop;
            // _clothesEntity keeps the passed entity as the click template, while the tile shows
            // the default-built garment.
            _clothesEntity = clothesEntity;

			var clothesData = clothesEntity.Data;
		    var wardrobeClothes = new WardrobeClothesInfo
		    {
                DataId = clothesEntity.Data.Id,
                Metaslots = clothesEntity.Data.Metaslots.Select(
                        x => new ClothesMetaslotInfo
                        {
                            DataId = x.Id,
                            MetastyleDataIds = x.Metastyles.Select(s => s.Id).ToArray(),
                        })
                    .ToArray(),
		    };
		    var clothes = ModelUtility.CreateClothesEntity<ClothesEntity>(null, clothesData, wardrobeClothes);

            foreach (var metaslot in clothes.Data.Metaslots)
            {
                var metastyle = metaslot.Metastyles.FirstOrDefault(x => x.IsMain) ?? metaslot.Metastyles.First();
                clothes.ChangeActiveMetastyle(metaslot.Id, metastyle.Id, Color.white);
            }

			Init(clothes);
		}

        private void Init(ClothesEntity clothesEntity)
		{
			Resolver.Resolve(this);
            var clothesView = clothesEntity.CreateGameObject();
            clothesView.transform.SetParent(Container, false);
			// The scale is set after parenting, so the prefab's local scale, which SetParent with
			// false keeps, is overridden.
			clothesView.transform.localScale = _viewScale;
        }
	}
}
