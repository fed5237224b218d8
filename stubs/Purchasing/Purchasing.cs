// Stand-in for Unity IAP (UnityEngine.Purchasing) and the app store behind it: products with the
// prices the store lists, purchases answered on the next frame. No billing is here, so every
// purchase fails unpaid; only a test's own call (Store.PayNextPurchase) makes one purchase paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable }

    /// <summary>The store's side: the products on sale and their local prices, as its console lists them.</summary>
    public static class Store
    {
        public static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
        internal static bool payNext;

        /// <summary>For tests only: the next purchase is paid.</summary>
        public static void PayNextPurchase() { payNext = true; }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Store.prices.TryGetValue(id, out string price);
            products.all.Add(new Product
            {
                definition = new ProductDefinition { id = id, type = type },
                metadata = new ProductMetadata { localizedPriceString = price ?? "" }
            });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController { listener = listener, products = builder.products };
            // OnInitialized gets null as its extension provider, whereas Unity IAP passes a real
            // IExtensionProvider.
            Engine.Post(() => listener.OnInitialized(controller, null));
        }

        class StoreController : IStoreController
        {
            internal IStoreListener listener;
            public ProductCollection products { get; internal set; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                bool paid = Store.payNext;
                Store.payNext = false;
                Console.WriteLine("[Store] purchase of " + productId + (paid ? ": paid" : ": not paid (no billing here)"));
                // What ProcessPurchase returns is dropped, so a Pending answer is never held or
                // sent again; Unity IAP keeps such a purchase pending and delivers it again until
                // it is confirmed.
                if (paid) Engine.Post(() => listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }));
                else Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
            }
        }
    }
}
