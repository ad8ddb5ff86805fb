/*
 * Base view that shows one look entity under a root transform and rebuilds itself whenever the
 * look changes. Setting Look moves the Changed subscription from the old look to the new one and
 * rebuilds at once. Rebuilding releases the previous view or placeholder, then either shows a
 * no-look placeholder or asks the look creation service for a view. Subclasses hook in through
 * OnAwake and the parameterless UpdateLook.
 */
using System.Globalization;
using UI.Room;
using JetBrains.Annotations;
using Protocol;
using Services;
using UI;
using UnityEngine;

namespace UI.Wardrobe
{
    public abstract class BaseLookView : ClickableButton<BaseLookView>
    {
        [CanBeNull] Model.LookEntity _look;

        [SerializeField] protected Transform _lookRoot;

        [SerializeField] GameObject _noLookPrefab;

        GameObject _noLook;

        [FromRegistry] protected LookCreationService lookCreationService;

        protected LookEntityView lookView;

        [CanBeNull]
        public Model.LookEntity Look
        {
            get
            {
                return _look;
            }
            set
            {
                // Unsubscribing first stops the old look from rebuilding this view after it has
                // been replaced.
                if (_look != null)
                {
                    _look.Changed -= OnChanged;
                }
                _look = value;
                UpdateLook(_look);
                if (_look != null)
                {
                    _look.Changed += OnChanged;
                }
            }
        }

        protected override void Awake()
        {

            base.Awake();
            // Without an assigned root, views are placed under this object itself.
            if (!_lookRoot)
                _lookRoot = transform;
            OnAwake();
        }

        protected virtual void OnAwake()
        {
        }

        /// <summary>
        /// A destroyed view leaves its look, so the look's changes no longer rebuild it.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (_look != null)
            {
                _look.Changed -= OnChanged;
            }
        }

        void OnChanged([NotNull] IInventory<Model.SlotEntity> obj)
        {
            UpdateLook(_look);
        }

        void UpdateLook(Model.LookEntity look)
        {
            ReleaseLook();
            if (look == null)
            {
				name = "No look entity";
				Debug.LogWarning("LookEntity == null");

				// A placeholder made from the prefab stands in for the look view; passing false
				// keeps its local layout under the root.
				_noLook = Instantiate(_noLookPrefab);
				_noLook.transform.SetParent(_lookRoot, false);
				return;
            }

            if (Look.LookInfo != null)
            {
                name = Look.LookInfo.Id.ToString(CultureInfo.InvariantCulture);
            }
            lookView = lookCreationService.CreateLookGameObject(Look, new Vector2(0.5f, 0f));
            lookView.transform.SetParent(_lookRoot, false);
            // The subclass hook runs only after a real look view exists.
            UpdateLook();
        }

        protected void ReleaseLook()
        {
            Destroy(_noLook);
            if (lookView)
            {
                // The view is handed back to the service rather than destroyed here.
                lookCreationService.Release(lookView);
                lookView = null;
            }
        }

        protected virtual void UpdateLook()
        {
        }
    }
}
