/*
 * Color swatch for the workshop: the color its image starts with is the one applied, while the
 * swatch itself is drawn at half opacity. A click closes the color picker and applies that color
 * to the active metaslot.
 */
using Model;
using UI.General.Buttons;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Atelier
{
	public class ColorButton : ButtonWithEvent
	{
        [SerializeField] private WorkshopView _workshop;

        private Color _color;

        protected override void Awake()
		{
			base.Awake ();
			_color = GetComponent<Image>().color;
			GetComponent<Image>().color = new Color(_color.r, _color.g, _color.b, 0.5f);
		}

        private void OnEnable()
        {
            JustClicked += OnClick;
        }

        private void OnDisable()
        {
            JustClicked -= OnClick;
        }

        public void OnClick()
        {
            Debug.Log("Color button click");
            _workshop.HideColorPicker();
            _workshop.UpdateMetaslotColor(_color);
        }
    }
}
