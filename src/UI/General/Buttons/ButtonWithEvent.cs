/*
 * Base button that takes pointer clicks itself and, while a Unity Button is present and
 * interactable, raises JustClicked and then plays the click sound. Subclasses build on it through
 * the virtual methods.
 */
using System;
using Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.General.Buttons
{
    [Serializable]
    public class ButtonWithEvent : MonoBehaviour, IPointerClickHandler
    {
        [FromThis] public Button Button;
        [FromRegistry] protected SoundService soundService;
        [SerializeField] protected bool PlaySound = true;
        public virtual event Action JustClicked;

        public bool Interactable
        {
            // Reads as false when no Button is attached, so such an object never fires clicks.
            get { return Button && Button.interactable; }
            set
            {
                // Without a Button the setter only logs a warning.
                if (Button)
                    Button.interactable = value;
                else
                    Debug.LogWarningFormat("No button to turn off: {0}", name);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (Interactable)
            {
                // Listeners run before the click sound plays.
                FireJustClicked();
                if (PlaySound)
                    soundService.PlayButtonClick();
            }
        }

        protected virtual void FireJustClicked()
        {
            if (JustClicked != null)
                JustClicked();
        }

        /// <summary>
        /// Subclasses that override Awake must call this base so that soundService and Button get
        /// resolved.
        /// </summary>
        protected virtual void Awake()
        {
            Resolver.Resolve(this);
        }
    }
}
