/*
 * Sets up a store with one item for the paid upgrade and runs the upgrade screen. UpgradeFull
 * describes to Soomla a lifetime good bought through the platform market. Upgrade initializes the
 * store once, pulses the logo, and starts a purchase or a restore. It returns to the main menu
 * when the resulting event shows the item is owned.
 */
using UnityEngine;
using Soomla.Store;

namespace Soomla.Store {
	public class UpgradeFull : IStoreAssets {
	    public const string UPGRADE_PRODUCT_ID = "upgrade1";
	    public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory("General", new System.Collections.Generic.List<string>());
		
	    /// <summary>
	    /// A lifetime good, so a balance of 1 means it is owned; the handlers below check for that
	    /// balance.
	    /// </summary>
	    public static VirtualGood Upgrade = new LifetimeVG(
	            "Upgrade",
	            "Upgrade!",
	            UPGRADE_PRODUCT_ID,
	            new PurchaseWithMarket(UPGRADE_PRODUCT_ID, 0.99));
		
		public int GetVersion() {
			return 0;
		}
		
		public VirtualCurrency[] GetCurrencies() {
			return new VirtualCurrency[]{};
		}
		
		public VirtualGood[] GetGoods() {
			return new VirtualGood[]{Upgrade};
		}
		
		public VirtualCurrencyPack[] GetCurrencyPacks() {
			return new VirtualCurrencyPack[] {};
		}
		
		public VirtualCategory[] GetCategories() {
			return new VirtualCategory[] {GENERAL_CATEGORY};
		}
	}
}

public class Upgrade : MonoBehaviour {
	public GameObject logo;
	public bool scaleUp2;
	public float scaleSpeed;
	public float scaleAmount;

	public void Start() {
		if (!Soomla.Store.SoomlaStore.Initialized) {
            SoomlaStore.Initialize(new UpgradeFull());
        }
	}

	public void Update() {
		ScaleLogo();
	}

	private void ScaleLogo() {
		// The scale pulses between 1-scaleAmount and 1+scaleAmount, moving by scaleSpeed each
		// frame. With an amount of 0.1 and a speed of 0.01, it grows to just past 1.1 and then
		// shrinks to just under 0.9.
		if (logo.transform.localScale.x > 1+scaleAmount) {
			scaleUp2 = false;
		} else if (logo.transform.localScale.x < 1-scaleAmount) {
			scaleUp2 = true;
		}

		if (scaleUp2) {
			logo.transform.localScale += new Vector3(scaleSpeed,scaleSpeed,0.0f);
		} else {
			logo.transform.localScale -= new Vector3(scaleSpeed,scaleSpeed,0.0f);
		}
	}

	public void BackToMenu() {
		gameObject.GetComponent<MenuHandler>().StartCoroutine(gameObject.GetComponent<MenuHandler>().UpdateMenu("Main"));
	}

	public void UpgradeButton() {
		Settings.GetSeamless().ClickSound();
		// The handler is attached before buying so it is in place when the purchase event arrives.
		// The payload "upgradecomplete" marks this purchase.
		StoreEvents.OnMarketPurchase += onMarketPurchase;
		SoomlaStore.BuyMarketItem("upgrade1","upgradecomplete");
	}
	
	public void RestoreButton() {
		Settings.GetSeamless().ClickSound();
		StoreEvents.OnRestoreTransactionsFinished += onRestoreTransactionsFinished;
		SoomlaStore.RestoreTransactions();
	}
	
	public void onRestoreTransactionsFinished(bool success) {
		if (success && StoreInventory.GetItemBalance("upgrade1") == 1) {
			gameObject.GetComponent<MenuHandler>().StartCoroutine(gameObject.GetComponent<MenuHandler>().UpdateMenu("Main"));
		}
	}

	public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, System.Collections.Generic.Dictionary<string,string> extra) {
		if (payload == "upgradecomplete") {
			gameObject.GetComponent<MenuHandler>().StartCoroutine(gameObject.GetComponent<MenuHandler>().UpdateMenu("Main"));
		} else {
			if (StoreInventory.GetItemBalance("upgrade1") == 1) {
				gameObject.GetComponent<MenuHandler>().StartCoroutine(gameObject.GetComponent<MenuHandler>().UpdateMenu("Main"));
			}
		}
	}
}
