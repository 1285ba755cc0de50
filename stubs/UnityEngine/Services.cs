// Stand-in for the Unity ad and in-app purchase services: no real service, answers come at once.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static ShowResult NextResult = ShowResult.Finished;
        public static readonly List<string> ShownPlacements = new List<string>();

        /// <summary>
        /// Show calls resultCallback at once with NextResult and records the placement; the Unity
        /// Ads service plays an ad first and answers only when it ends.
        /// </summary>
        public static void Show(string placementId = null, ShowOptions options = null)
        {
            ShownPlacements.Add(placementId);
            Debug.Log("Advertisement.Show: " + (placementId ?? "(default)"));
            options?.resultCallback?.Invoke(NextResult);
        }

        internal static void Reset() { NextResult = ShowResult.Finished; ShownPlacements.Clear(); }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductDefinition(string id) { this.id = id; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        /// <summary>
        /// Every product counts as available here, whatever the store says.
        /// </summary>
        public bool availableToPurchase => true;
        public Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection
    {
        public Product[] all { get; }
        public ProductCollection(Product[] all) { this.all = all; }
        public Product WithID(string id) => Array.Find(all, p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product p, PurchaseFailureReason r);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product p);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product(new ProductDefinition(id)));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Only a test's own code may set this; by default every purchase is answered unpaid.
        public static bool AnswerPaidForTests;

        /// <summary>
        /// OnInitialized runs before Initialize returns and never fails; Unity IAP initialises
        /// asynchronously and can report failure instead.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, new ProductCollection(builder.products.ToArray()));
            listener.OnInitialized(store, store);
        }

        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }
            public Store(IStoreListener l, ProductCollection p) { listener = l; products = p; }

            public void InitiatePurchase(Product p)
            {
                if (AnswerPaidForTests) listener.ProcessPurchase(new PurchaseEventArgs(p));
                else listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;
            public void RestoreTransactions(Action<bool> callback) => callback?.Invoke(true);
        }
    }
}
