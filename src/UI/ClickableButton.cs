/*
 * Button that, besides JustClicked, raises a typed Clicked event passing itself as T to listeners.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class ClickableButton<T> : General.Buttons.ButtonWithEvent where T : MonoBehaviour
    {
        public event Action<T> Clicked;

        protected void FireClicked()
        {
            if (Clicked != null)
                Clicked(this as T);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            // Interactable is checked again after the base handler, so if a JustClicked listener
            // disables the button, OnClick does not run.
            if (Interactable)
                OnClick();
        }


        protected virtual void OnClick()
        {
            FireClicked();
        }
    }
}
