/*
 * Hides its GameObject while at least one requester asks for that and shows it again once the last
 * one withdraws. Request maps true to withdrawing and false to asking for a hide.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UI.General.Buttons
{
    public class ShowController : MonoBehaviour
    {
        private List<object> requesters = new List<object>();

        public void RequestHide(object requester)
        {
            // Duplicates are ignored, so a single removal releases a requester.
            if (requesters.Contains(requester)) return;
            requesters.Add(requester);
            if (requesters.Any() && gameObject.activeSelf)
                gameObject.SetActive(false);
        }

        public void RemoveRequester(object requester)
        {
            if (requesters.Contains(requester))
                requesters.Remove(requester);
            // Runs even for an unknown requester, so the object is re-activated whenever no
            // requesters remain.
            if (!requesters.Any())
                gameObject.SetActive(true);
        }

        public void Request(object requester, bool state)
        {
            if (state)
            {
                RemoveRequester(requester);
            }
            else
            {
                RequestHide(requester);
            }
        }
    }
}
