/*
 * Panel that holds list items under ViewItemParent; its back button only deactivates it, and any
 * deactivation raises OnHide from OnDisable, so listeners learn of every hide whatever caused it.
 */
using System;
using Model;
using UI.General.Buttons;
using UnityEngine;

namespace UI.Atelier
{
    public class ListView : MonoBehaviour
    {
        public event Action OnHide;

        public RectTransform ViewItemParent;

        /// <summary>
        /// Readable only from this class and subclasses; Init is its only setter.
        /// </summary>
        protected ClothesEntity ClothesEntity { get; private set; }

        [SerializeField] private ButtonWithEvent _buttonBack;

        private void OnEnable()
        {
            _buttonBack.JustClicked += OnBackClick;
        }

        private void OnDisable()
        {
            _buttonBack.JustClicked -= OnBackClick;
            OnHide.Dispatch();
        }

        public void Init(ClothesEntity clothesEntity)
        {
            ClothesEntity = clothesEntity;
        }

		public void Clear()
		{
			Utils.Helper.RemoveChildren(ViewItemParent);
		}

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        private void OnBackClick()
        {
            gameObject.SetActive(false);
        }
    }
}
