// Stand-in for the app store behind Unity IAP (UnityEngine.Purchasing): not the store, only the
// store-listener flow that App.IAPManager calls. It answers unpaid: a purchase fails and a restore
// delivers nothing, unless a test's own call to StoreStandIn.MarkPaid has marked the product paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelledPurchase, PaymentDeclined, DuplicateTransaction, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }

        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StoreStandIn(listener, builder.products);
            // OnInitialized runs inside this call, before Initialize returns, whereas Unity IAP
            // reports initialization asynchronously once the store has answered.
            listener.OnInitialized(store, store);
        }
    }

    public sealed class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static readonly HashSet<string> paid = new HashSet<string>();

        /// <summary>For a test's own call only: the store then delivers this product.</summary>
        public static void MarkPaid(string productId) { paid.Add(productId); }

        /// <summary>For a test's own call only: every product unpaid again.</summary>
        public static void ClearPaid() { paid.Clear(); }

        readonly IStoreListener listener;
        readonly List<ProductDefinition> products;

        internal StoreStandIn(IStoreListener listener, List<ProductDefinition> products)
        {
            this.listener = listener;
            this.products = products;
        }

        public void InitiatePurchase(string productId)
        {
            ProductDefinition definition = products.Find(p => p.id == productId);
            if (definition != null && paid.Contains(productId))
            {
                Debug.Log("Store: " + productId + " delivered");
                // The returned PurchaseProcessingResult is ignored, so a Pending answer is never
                // delivered again, whereas Unity IAP keeps a pending purchase and delivers it
                // again until it is confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs(new Product(definition)));
            }
            else
            {
                Debug.Log("Store: purchase of " + productId + " not paid");
                listener.OnPurchaseFailed(new Product(definition ?? new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.PaymentDeclined);
            }
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback)
        {
            var restored = products.FindAll(p => p.type == ProductType.NonConsumable && paid.Contains(p.id));
            Debug.Log("Store: restore delivered " + restored.Count + " product(s)");
            foreach (ProductDefinition definition in restored) listener.ProcessPurchase(new PurchaseEventArgs(new Product(definition)));
            callback(true);
        }
    }
}
