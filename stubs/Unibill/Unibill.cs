// Stand-in for the Unibill billing library (Unibill, Unibill.Impl): answers unpaid; nothing is bought unless a test marks it (MarkBoughtForTest).
using System;
using System.Collections.Generic;

namespace Unibill.Impl
{
	public interface IUnityAnalytics
	{
		void Transaction(string id, decimal price, string currency, string receipt, string signature);
	}
}

namespace Unibill
{
	using Unibill.Impl;

	public enum UnibillState
	{
		SUCCESS,
		CRITICAL_ERROR
	}

	public enum UnibillError
	{
	}

	public enum PurchaseType
	{
		NonConsumable
	}

	public class ProductDefinition
	{
		public string PlatformSpecificId { get; private set; }

		/// <summary>
		/// The purchase type is dropped; only the id is kept.
		/// </summary>
		public ProductDefinition(string id, PurchaseType type)
		{
			PlatformSpecificId = id;
		}
	}

	public class PurchasableItem
	{
		public string Id { get; private set; }
		public string LocalId => Id;
		// No store is reached, so there is no store price.
		public string localizedPriceString => string.Empty;
		public bool AvailableToPurchase => Unibiller.GetPurchaseCount(Id) == 0;

		internal PurchasableItem(string id)
		{
			Id = id;
		}
	}

	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }

		internal PurchaseEvent(PurchasableItem item)
		{
			PurchasedItem = item;
		}
	}

	public class PurchaseFailedEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }

		internal PurchaseFailedEvent(PurchasableItem item)
		{
			PurchasedItem = item;
		}
	}

	public static class Unibiller
	{
		static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();
		static readonly Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();

		public static event Action<UnibillState> onBillerReady;
		public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
		public static event Action<PurchaseFailedEvent> onPurchaseFailed;
		public static event Action<bool> onTransactionsRestored;

		public static bool Initialised { get; private set; }
		/// <summary>
		/// Always empty here, as no store is reached to report errors.
		/// </summary>
		public static UnibillError[] Errors => new UnibillError[0];

		public static void Initialise(IUnityAnalytics analytics, List<ProductDefinition> products)
		{
			foreach (var product in products)
				items[product.PlatformSpecificId] = new PurchasableItem(product.PlatformSpecificId);
			Initialised = true;
			// Reports SUCCESS at once, inside Initialise, with no store set up.
			onBillerReady?.Invoke(UnibillState.SUCCESS);
		}

		public static PurchasableItem GetPurchasableItemById(string id)
		{
			PurchasableItem item;
			items.TryGetValue(id, out item);
			return item;
		}

		public static int GetPurchaseCount(string id)
		{
			int count;
			purchaseCounts.TryGetValue(id, out count);
			return count;
		}

		public static void initiatePurchase(string id, string developerPayload)
		{
			// Every purchase fails at once; for an id not given to Initialise or MarkBoughtForTest
			// the event carries a null item.
			onPurchaseFailed?.Invoke(new PurchaseFailedEvent(GetPurchasableItemById(id)));
		}

		public static void restoreTransactions()
		{
			onTransactionsRestored?.Invoke(true);
		}

		// Stand-in-only: a test marks an item bought, as a completed store purchase would.
		public static void MarkBoughtForTest(string id)
		{
			if (!items.ContainsKey(id))
				items[id] = new PurchasableItem(id);
			purchaseCounts[id] = GetPurchaseCount(id) + 1;
			onPurchaseCompleteEvent?.Invoke(new PurchaseEvent(items[id]));
		}

		// Stand-in-only: back to the state before Initialise (no items, nothing bought, no handlers).
		public static void ResetForTest()
		{
			items.Clear();
			purchaseCounts.Clear();
			Initialised = false;
			onBillerReady = null;
			onPurchaseCompleteEvent = null;
			onPurchaseFailed = null;
			onTransactionsRestored = null;
		}
	}
}
