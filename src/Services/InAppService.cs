/*
 * Wraps Unibill for one non-consumable product that unlocks the full version. Initialise registers
 * the product. Once the biller is ready, FullVersionBought is set from the purchase count and
 * updated after completed purchases. Buy returns an observable that yields true on purchase or
 * false followed by an error. RestoreInApps blocks input through EnableInputService until
 * restoring completes, fails or times out after two minutes.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UniRx;
using UI.Login;
using Unibill;
using Unibill.Impl;
using Model;

namespace Services
{
	[Service(typeof(InAppService))]
	public class InAppService : Service
	{
        [FromRegistry]
        private AnalyticsService analyticsService;
        [FromRegistry]
		private EnableInputService enableInputService;
		[FromRegistry]
		private ErrorMessageBoxService errorMessageBoxService;

		/// <summary>
		/// True when the product's purchase count is above zero; subscribers see each change.
		/// </summary>
		public ReactiveProperty<bool> FullVersionBought = new ReactiveProperty<bool>();

		[SerializeField]
		private string AndroidInAppId = "ru.obtevio.atelier.permanentunblock";
		[SerializeField]
		private string IosInAppId = "ru.obtevio.atelier.permanentunblock";

		/// <summary>
		/// Set when a Buy observable is subscribed and cleared when it is disposed. While set,
		/// another Buy returns false at once.
		/// </summary>
		private bool isBuyingInApp;

        private string InAppId
        {
            get
            {
                return AndroidInAppId;
			}
		}

        void OnBillerReady(UnibillState state)
		{
			PrintUnibillerErrors();
			if (state != UnibillState.CRITICAL_ERROR)
			{
				// After a critical error the flag keeps its previous value.
				FullVersionBought.Value = Unibiller.GetPurchaseCount(InAppId) > 0;
			}
			Unibiller.onPurchaseCompleteEvent += OnPuchaseComplete;
		}

		void OnPuchaseComplete(PurchaseEvent eEvent)
		{
			if (eEvent.PurchasedItem.LocalId == InAppId)
			{
				FullVersionBought.Value = Unibiller.GetPurchaseCount(InAppId) > 0;
			}
		}

		public void Start()
		{
			Initialise();
		}

        public void Initialise()
		{
			Unibiller.onBillerReady += OnBillerReady;
			var unityAnalytics = (IUnityAnalytics)analyticsService;
			var items = new System.Collections.Generic.List<ProductDefinition> 
			{ 
                new ProductDefinition(InAppId, PurchaseType.NonConsumable)
			};
            Unibiller.Initialise(unityAnalytics, items);
		}

        public static string GetLocalizedPrice(string id)
        {
            string price = Unibiller.GetPurchasableItemById(id).localizedPriceString;
            // The regex takes the first number with up to two decimals, so "149,00 RUB" gives
            // "149,00".
            var priceRegex = new Regex(@"\d+([\.\,]\d{1,2})?", RegexOptions.IgnoreCase);

            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                Match result = priceRegex.Match(price);
                if (result.Success)
                {
                    price = string.Format("{0} руб.", result.Value);
                }
            }

            // An empty price string falls back to "0.00$".
            if (String.IsNullOrEmpty(price))
            {
                price = "0.00$";
            }

            return price;
        }

		public IObservable<bool> Buy()
		{
			return BuyInApp(InAppId);
		}

		IObservable<bool> BuyInApp(string inAppId)
		{
			// An already owned product returns true at once, without starting a purchase.
			if (Unibiller.GetPurchaseCount(inAppId) > 0)
			{
				return Observable.Return(true);
			}

			if (isBuyingInApp)
			{
				return Observable.Return(false);
			}

			// Nothing happens until the observable is subscribed, so the in-progress check above
			// runs at call time but the flag is set only at subscription.
			return Observable.Create<bool>(observer =>
			{
				isBuyingInApp = true;

				Action<PurchaseEvent> onPurchaseCompleteEvent = x =>
				{
					// Completion events for other products are ignored.
					if (x.PurchasedItem.Id == inAppId)
					{
						observer.OnNext(true);
						observer.OnCompleted();
					}
				};
				Action<PurchaseFailedEvent> onPurchaseFailed = x =>
				{
					// A purchase failure for any product emits false and then an error.
					observer.OnNext(false);
					observer.OnError(new RequestErrorException(Protocol.RequestError.ErrorExternalServices));
				};

				Unibiller.onPurchaseCompleteEvent += onPurchaseCompleteEvent;
				Unibiller.onPurchaseFailed += onPurchaseFailed;
				var item = Unibiller.GetPurchasableItemById(inAppId);
				if (item.AvailableToPurchase)
				{
					Unibiller.initiatePurchase(inAppId, string.Empty);
				}
				else
				{
					// An item that is not available to purchase ends with false and an
					// ItemAlreadyBought error.
					observer.OnNext(false);
					observer.OnError(new RequestErrorException(Protocol.RequestError.ItemAlreadyBought));
				}

				// Disposal clears the in-progress flag and unhooks both handlers.
				return Disposable.Create(() =>
				{
					isBuyingInApp = false;
					Unibiller.onPurchaseCompleteEvent -= onPurchaseCompleteEvent;
					Unibiller.onPurchaseFailed -= onPurchaseFailed;
				});
			});
		}

		public void PrintUnibillerErrors()
		{
			foreach (UnibillError error in Unibiller.Errors)
			{
				Debug.Log("Unibiller error:" + error.ToString());
			}
		}

		public void RestoreInApps()
		{
			var restoreObservable = Observable.Create<Unit>(observer =>
			{
				Action<bool> restoreAction = (isSuccess) =>
				{
				
					if (!isSuccess)
					{
						observer.OnError(new Exception("Can't restore purchases"));
					}
					else 
					{
						observer.OnCompleted();
					}
				};

				Unibiller.onTransactionsRestored += restoreAction;
				// The restore starts when the biller reports ready. If it is already initialised,
				// the handler is called directly with SUCCESS.
				Action<UnibillState> unibillerReady = state =>
				{
					if (state != UnibillState.CRITICAL_ERROR)
					{
						Unibiller.restoreTransactions();
					}
					else
					{
						// A critical biller state is reported as a failed restore.
						restoreAction(false);
					}
				};
				Unibiller.onBillerReady += unibillerReady;
				if (Unibiller.Initialised)
				{
					unibillerReady(UnibillState.SUCCESS);
				}
				return Disposable.Create(() =>
				{
					Unibiller.onTransactionsRestored -= restoreAction;
					Unibiller.onBillerReady -= unibillerReady;
				});
			});

			// Input stays blocked until the error or completion callback removes this service as a
			// blocker.
			enableInputService.AddBlocker(this);

			// Two minutes without completion turns into a timeout error, which shows the
			// external-services error and unblocks input.
			var observable = restoreObservable.Timeout(TimeSpan.FromMinutes(2));
			observable.Subscribe(_ =>
			{
			}, e =>
			{
				errorMessageBoxService.Show(Protocol.RequestError.ErrorExternalServices);
				enableInputService.RemoveBlocker(this);
			},
				() =>
				{
					enableInputService.RemoveBlocker(this);
				});
		}
	}
}
