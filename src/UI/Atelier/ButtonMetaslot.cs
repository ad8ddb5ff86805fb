/*
 * Button for one metaslot of the garment being built in the workshop: each click steps through
 * that slot's non-onlay metastyles, wrapping at the end, and makes the chosen one active on the
 * workshop's garment. Init shows the slot icon and picks the starting metastyle, either the one
 * already active on an edited garment or the main one for a new garment. When another metastyle's
 * RefMetastyleName names the chosen one, that entry is applied instead.
 */
using System.Collections.Generic;
using System.Linq;
using Model;
using UI.General.Buttons;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Atelier
{
    public class ButtonMetaslot : ButtonWithEvent
    {
        public ClothesMetaslotData MetaslotData { get; private set; }

        [SerializeField] private RectTransform _imageContainer;
        [SerializeField] private Image _lockImage;
        [SerializeField] private Color _lockIconColor;

        private WorkshopView _workshop;

        [FromRegistry] private IDataService _dataService; 
        [FromRegistry] private Services.LocalStoreService localStoreService;

        private List<ClothesMetastyleData> _metastyleDataList;
        private int _currentMetastyleIndex;
        private ClothesMetastyleData _currentMetastyle;

        private GameObject _icon;

        private void OnEnable()
        {
            JustClicked += OnClick;
        }

        private void OnDisable()
        {
            JustClicked -= OnClick;
        }

        public void Init(WorkshopView workshop, ClothesMetaslotData metaslotData)
        {
            _workshop = workshop;
            MetaslotData = metaslotData;
            // Any icon from an earlier Init is destroyed before the new one is made.
            Destroy(_icon);
            if (MetaslotData.Icon != null && _imageContainer)
            {
                _icon = MetaslotData.Icon.CreateGameObject();
                _icon.transform.SetParent(_imageContainer, false);
                _lockImage.gameObject.SetActive(false);
            }

            // Only non-onlay metastyles take part in cycling; onlay entries can still be applied
            // through the RefMetastyleName lookups, which search all metastyles.
            _metastyleDataList = new List<ClothesMetastyleData>(MetaslotData.Metastyles.Where(x => x.IsOnlay == false));

            if (workshop.IsEditMode)
            {
                var metastyle = MetaslotData.Metastyles.FirstOrDefault(x => _workshop.ClothesEntity.ActiveMetastyleIds.Contains(x.Id));
                if (metastyle == null)
                {
                   return;
                }
            
                // Example: if the active metastyle is named "A" and another entry has
                // RefMetastyleName "A", that entry becomes current; otherwise "A" itself does.
                _currentMetastyle = MetaslotData.Metastyles.FirstOrDefault(x => x.RefMetastyleName == metastyle.Name) 
                    ?? metastyle;

                Color color;
                // The saved color is keyed by the active metastyle's id; without an entry the slot
                // falls back to white.
                bool hasColor = _workshop.ClothesEntity.ActiveMetaslyleIdColorDict.TryGetValue(metastyle.Id, out color);
                if (!hasColor)
                {
                    color = Color.white;
                }

                UpdateColor(color);
                ChangeActiveMetastyle();

                // The index is matched by the referenced name when the current metastyle has one,
                // else by its own name, so the next click continues from the base style in the
                // cycling list.
                _currentMetastyleIndex = _metastyleDataList.FindIndex(x =>
                            x.Name == (!string.IsNullOrEmpty(_currentMetastyle.RefMetastyleName) ? _currentMetastyle.RefMetastyleName : _currentMetastyle.Name));
            }
            else
            {
                // For new clothes the index starts just before the main style, so OnClick lands on
                // it; with no main style, -2 wraps to 0.
                _currentMetastyleIndex = _metastyleDataList.FindIndex(x => x.IsMain) - 1;
                OnClick();
                UpdateColor(Color.white);
            }
        }

        private void OnClick()
        {
            _currentMetastyleIndex++;

            // Example with three styles: index 2 becomes 3 and wraps to 0; a negative index also
            // lands on 0.
            if (_currentMetastyleIndex >= _metastyleDataList.Count || _currentMetastyleIndex < 0)
            {
                _currentMetastyleIndex = 0;
            }

            var metastyle = _metastyleDataList[_currentMetastyleIndex];
            _currentMetastyle = MetaslotData.Metastyles.FirstOrDefault(x => x.RefMetastyleName == metastyle.Name) 
                ?? metastyle;

            ChangeActiveMetastyle();
        }

        private void ChangeActiveMetastyle()
        {
            _workshop.ClothesEntity.ChangeActiveMetastyle(MetaslotData.Id, _currentMetastyle.Id);
            _workshop.UpdateView(this);
            _workshop.SetActiveButtonColor(MetaslotData.IsColorable);
        }

        public void UpdateColor(Color color)
        {
            // The variant lookup is repeated so the color lands on the variant of the current
            // metastyle, if there is one.
            var currentMetaslyle = MetaslotData.Metastyles.FirstOrDefault(x => x.RefMetastyleName == _currentMetastyle.Name) 
                ?? _currentMetastyle;
            _workshop.ClothesEntity.ChangeActiveMetastyle(MetaslotData.Id, currentMetaslyle.Id, color);
            _workshop.UpdateView(this);
        }

        private void SetBlock()
        {
            _lockImage.gameObject.SetActive(true);
            _icon.GetComponentInChildren<Image>().color = _lockIconColor;
            JustClicked -= OnClick;
        }
    }
}
