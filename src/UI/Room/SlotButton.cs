/*
 * A clickable slot button that shows a slot's icon. When the slot has no icon sprite, it falls
 * back to a default sprite with a localized tag label. It can also take a custom sprite and play a
 * shine animation through the animator trigger.
 */
using Services;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Room
{
    public class SlotButton : ClickableButton<SlotButton>
    {
        [FromRegistry]
        private LocalizationService LocalizationService;
        [SerializeField]
        private Text Tag;
        [SerializeField]
        private Image _image;

        private SlotData _slotData;

        public SlotData SlotData
        {
            get { return _slotData; }
            set
            {
                _slotData = value;

                // Assigning null only stores it; the image and the label keep whatever they showed
                // before.
                if (_slotData != null)
                {
                    var sprite = _slotData.ButtonIcon.CreateSprite();
                    if (sprite != null)
                    {
                        Tag.gameObject.SetActive(false);
                        _image.sprite = sprite;
                    }
                    else
                    {
                        _image.sprite = defaultSprite;
                        Tag.text = LocalizationService.GetValue(_slotData.Tag);
                        Tag.gameObject.SetActive(true);
                    }
                }
            }
        }

        [SerializeField]
        private Sprite defaultSprite;

        [SerializeField]
        private Animator animator;

        public void Shine()
        {
            animator.SetTrigger("Shine");
        }

        /// <summary>
        /// This serves a button without slot data: it hides the label and overrides the image with
        /// the given sprite.
        /// </summary>
        public void SetCustomSlotData(Sprite sprite)
        {
            Tag.gameObject.SetActive(false);
            _image.sprite = sprite;
        }
    }
}
