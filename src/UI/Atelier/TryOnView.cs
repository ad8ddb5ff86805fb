/*
 * Shows a try-on preview: a temporary look on the figure named by _atelierFigureDataId, wearing
 * only the given garment, built through the look creation service. The back button hides the
 * preview, releasing the look view to the service's cache, and shows the workshop again.
 */
using Model;
using Protocol;
using UI.General.Buttons;
using UI.Room;
using UnityEngine;
using Utils;

namespace UI.Atelier
{
    public class TryOnView : MonoBehaviour
	{
		[SerializeField] private UIState _studio;
		[SerializeField] private WorkshopView _workshopView;
		[SerializeField] private ButtonWithEvent _buttonBack;
        [SerializeField] private RectTransform _lookViewContainer;

        [FromRegistry] private Services.LookCreationService lookCreationService; 
        [FromRegistry] private IDataService _dataService;

		[SerializeField]
		private string _atelierFigureDataId;

	    private LookEntity lookEntity;
		private LookEntityView lookView;

		void Awake()
		{
			Resolver.Resolve(this);
		}

		private void OnEnable()
		{
			_buttonBack.JustClicked += OnButtonBackClick;
		}

		private void OnDisable()
		{
			_buttonBack.JustClicked -= OnButtonBackClick;
		}

        public void Show(ClothesEntity clothesEntity)
        {
            // Activating first lets Awake resolve the services on a first show, before
            // lookCreationService is used below.
            gameObject.SetActive(true);
            // Views from a previous preview are removed so only one look shows.
            Helper.RemoveChildren(_lookViewContainer);

            lookEntity = CreateLook(_atelierFigureDataId, clothesEntity);
            lookView = lookCreationService.CreateLookGameObject(lookEntity);
            lookView.transform.SetParent(_lookViewContainer, false);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            lookEntity = null;
            if (lookCreationService != null)
            {
                lookCreationService.ReleaseFromCache(lookView);
            }
        }

        private LookEntity CreateLook(string figureId, ClothesEntity clothesEntity)
        {
            var lookInfo = new LookInfo();
            // The look gets a fresh id and lists just this garment's id.
            lookInfo.Init(Id.NewId(), new[] { clothesEntity.ClothesInfo.Id }, figureId);
            var figureData = _dataService.GetData<FigureData>(figureId);
            var entity = ModelUtility.CreateLookEntity<LookEntity>(null, figureData, lookInfo,
                new[] { clothesEntity.ClothesInfo }).GetComponent<LookEntity>();
            // The passed garment entity itself is set on the look, in addition to its info passed
            // at creation.
            entity.SetClothesEntity(clothesEntity);

            return entity;
        }

		private void OnButtonBackClick()
		{
			Hide();
			_workshopView.Show();
		}
    }
}
