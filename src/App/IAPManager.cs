/*
 * Sets up Unity IAP with the single non-consumable product and answers the store's callbacks. Init
 * has to run first: until OnInitialized keeps the controller and extensions, BuyNoAds and
 * RestorePurchases only log and return. ProcessPurchase stores the no-ads flag, saves PlayerPrefs
 * at once and raises NoAdsPurchased, so open scenes can react.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace App {
	/// <summary>
	/// Sells the non-consumable "noads" product through the store. Only the store's delivery of it
	/// turns the ads off; a failed purchase changes nothing.
	/// </summary>
	public class IAPManager : MonoBehaviour, IStoreListener {
		private const string noAdsProductId = "noads";

		private IStoreController storeController;
		private IExtensionProvider storeExtensions;
		private bool initCalled = false;

		public void Init () {
			// Only the first call starts the store.
			if (!initCalled) {
				initCalled = true;
				ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
				builder.AddProduct(noAdsProductId, ProductType.NonConsumable);
				UnityPurchasing.Initialize(this, builder);
			}
		}

		public void BuyNoAds () {
			if (storeController == null) {
				Debug.Log("BuyNoAds failed: the store is not initialized.");
				return;
			}
			storeController.InitiatePurchase(noAdsProductId);
		}

		public void RestorePurchases () {
			if (storeExtensions == null) {
				Debug.Log("RestorePurchases failed: the store is not initialized.");
				return;
			}
			// Restored non-consumables come back through ProcessPurchase, so a restore turns the
			// ads off by the same path as a purchase.
			storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debug.Log("RestorePurchases finished: " + result));
		}

		public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
			storeController = controller;
			storeExtensions = extensions;
		}

		public void OnInitializeFailed (InitializationFailureReason error) {
			Debug.Log("The store failed to initialize: " + error);
		}

		public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args) {
			if (args.purchasedProduct.definition.id == noAdsProductId) {
				GameManager.instance.SetNoAds(1);
				PlayerPrefs.Save();
				EventManager.TriggerEvent("NoAdsPurchased");
			}
			// Complete is returned for every product id, not only noads, and tells the store the
			// purchase needs no further delivery.
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason) {
			Debug.Log("Purchase of " + product.definition.id + " failed: " + failureReason);
		}
	}
}
