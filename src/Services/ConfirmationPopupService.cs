using System;
using UI;
using UI.ConfirmBuyPopup;
using UniRx;
using UnityEngine;

namespace Services
{
	/// <summary>
	/// Asks the player to confirm through the confirmation popup; the popup and its Popup share one object.
	/// </summary>
	[Service(typeof(ConfirmationPopupService))]
	public class ConfirmationPopupService : Service
	{
		[SerializeField]
		ConfirmBuyPopup confirmBuyPopup;

		int asked;

		Popup Popup {
			get {
				return confirmBuyPopup.GetComponent<Popup>();
			}
		}

		/// <summary>
		/// Emits the first answer (true = accepted) of this question only. A decline closes the
		/// popup; after an accept the caller closes it.
		/// </summary>
		public IObservable<bool> Init(string title, string message, GameObject icon = null, Price price = null)
		{
			var question = ++asked;
			confirmBuyPopup.Init(title, message, icon, price);
			Popup.Show();
			return confirmBuyPopup.Finish.Where(_ => question == asked).Do(accepted =>
			{
				if (!accepted)
					Close();
			});
		}

		public void Close()
		{
			// Closed popups are left alone: the manager would close whatever is on top instead.
			if (Popup.gameObject.activeSelf)
				Popup.Close();
		}
	}
}
