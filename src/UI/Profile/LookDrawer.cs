/*
 * A generic list of look buttons: each created button is instantiated under root, tracked in
 * buttons and relays its click as Chosen with its LookEntity; RemoveChildren clears both.
 */
using System;
using System.Collections.Generic;
using UI.Wardrobe;
using UnityEngine;

namespace UI.Profile
{
    public class LookDrawer<T>:MonoBehaviour where T: BaseLookView
    {
        [SerializeField]protected Transform root;

        [SerializeField]protected T wardrobeLookViewPrefab;

        protected List<T> buttons = new List<T>();

        public event Action<Model.LookEntity> Chosen;

        public Transform Root
        {
            get
            {
                return this.root;
            }
        }

        protected virtual void FireChosen(Model.LookEntity obj)
        {
            if (Chosen != null)
            {
                Chosen(obj);
            }
        }

        protected void OnChosen(BaseLookView baseLookView)
        {
            this.FireChosen(baseLookView.Look);
        }


        public void RemoveChildren()
        {
            Utils.Helper.RemoveChildren(Root);
            buttons.Clear();
        }

        protected T CreateLookViewButton()
        {
            var item = Instantiate(this.wardrobeLookViewPrefab);
            // Subclasses set the view's Look after this call; a click reports whatever Look the
            // view holds then.
            item.Clicked+=OnChosen;
            // Passing false keeps the prefab's local layout rather than its world position.
            item.transform.SetParent(this.root, false);
            buttons.Add(item);
            return item;
        }
    }
}
