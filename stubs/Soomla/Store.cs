// Stand-in for the Soomla billing SDK (Soomla.Store): a store that is never paid here.
using System;
using System.Collections.Generic;

namespace Soomla.Store {
	public interface IStoreAssets { }

	public class PurchaseWithMarket {
		public PurchaseWithMarket(string productId, double price) { }
	}

	public abstract class PurchasableVirtualItem {
		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseWithMarket purchaseType) { }
	}

	public abstract class VirtualGood : PurchasableVirtualItem {
		protected VirtualGood(string name, string description, string itemId, PurchaseWithMarket purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class LifetimeVG : VirtualGood {
		public LifetimeVG(string name, string description, string itemId, PurchaseWithMarket purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class VirtualCurrency { }

	public class VirtualCurrencyPack { }

	public class VirtualCategory {
		public VirtualCategory(string name, List<string> goodItemIds) { }
	}

	public static class StoreEvents {
		public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static event Action<bool> OnRestoreTransactionsFinished;

		internal static void RestoreTransactionsFinished(bool success) {
			OnRestoreTransactionsFinished?.Invoke(success);
		}
	}

	public static class SoomlaStore {
		public static bool Initialized { get; private set; }

		public static void Initialize(IStoreAssets storeAssets) {
			Initialized = true;
		}

		/// <summary>
		/// Does nothing, so OnMarketPurchase is never raised, unlike Soomla, which starts the
		/// store's purchase flow.
		/// </summary>
		public static void BuyMarketItem(string productId, string payload) { }

		public static void RestoreTransactions() {
			// Reports success at once and synchronously, where Soomla asks the billing service
			// first.
			StoreEvents.RestoreTransactionsFinished(true);
		}
	}

	public static class StoreInventory {
		static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

		public static int GetItemBalance(string itemId) {
			return balances.TryGetValue(itemId, out int balance) ? balance : 0;
		}

		// For tests only.
		public static void GiveItem(string itemId, int amount) {
			balances[itemId] = GetItemBalance(itemId) + amount;
		}
	}
}
