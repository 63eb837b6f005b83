// Stand-in for Unity IAP (UnityEngine.Purchasing): the product, configuration and listener types the
// game uses. The store itself is StandInStore.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

    public enum PurchaseFailureReason { ProductUnavailable, UserCancelled }

    public enum PurchaseProcessingResult { Complete, Pending }

    /// <summary>A product's id in each store, by store name ("GooglePlay", "AppleAppStore", ...).</summary>
    public class IDs
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores) ids[store] = id;
        }

        internal string For(string store)
        {
            string id;
            return ids.TryGetValue(store, out id) ? id : null;
        }
    }

    public class ProductDefinition
    {
        internal string id { get; private set; }
        public string storeSpecificId { get; private set; }

        internal ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }
        /// <summary>The store's receipt of this purchase; null for a product not bought.</summary>
        public string receipt { get; private set; }
        public string transactionID { get; private set; }

        internal Product(ProductDefinition definition, string receipt = null, string transactionID = null)
        {
            this.definition = definition;
            // Every product can be bought in this stub. In Unity IAP the flag follows what the
            // store reported.
            this.availableToPurchase = true;
            this.receipt = receipt;
            this.transactionID = transactionID;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> products;

        internal ProductCollection(List<Product> products) { this.products = products; }

        /// <summary>The product with this id or this store's id; null if there is none.</summary>
        public Product WithID(string id)
        {
            return products.Find(p => p.definition.id == id || p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() { return instance; }

        /// <summary>The store of the running platform, whose ids IDs.Add registers under its name.</summary>
        internal string StoreName
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android: return "GooglePlay";
                    case RuntimePlatform.IPhonePlayer:
                    case RuntimePlatform.OSXPlayer: return "AppleAppStore";
                    default: return "UnityEditor";
                }
            }
        }
    }

    public class ConfigurationBuilder
    {
        internal StandardPurchasingModule Module { get; private set; }
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        private ConfigurationBuilder(StandardPurchasingModule module) { Module = module; }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder(module);
        }

        /// <summary>Adds a product under its id in this platform's store (its own id if IDs has none).</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            var storeId = storeIDs != null ? storeIDs.For(Module.StoreName) : null;
            // The ProductType argument is dropped here, so definitions carry no type. Unity IAP's
            // ProductDefinition keeps it.
            Products.Add(new ProductDefinition(id, storeId ?? id));
            return this;
        }
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }
}
