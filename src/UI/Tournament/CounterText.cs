/*
 * Shows a price's amount as invariant-formatted text. Setting Amount switches between the crystal
 * icon and the other icon, so exactly one of them is active.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Tournament
{
    public class CounterText : MonoBehaviour
    {
        [SerializeField] private Text text;

        private ConfirmBuyPopup.Price _amount;

        [SerializeField] private GameObject crystalIcon;
        [SerializeField] private GameObject notCrystalIcon;

        public ConfirmBuyPopup.Price Amount
        {
            get { return _amount; }
            set
            {
                _amount = value;
                text.text = _amount.Amount.ToString(CultureInfo.InvariantCulture);
                crystalIcon.SetActive(_amount.IsCrystals);
                notCrystalIcon.SetActive(!_amount.IsCrystals);
            }
        }
    }
}
