// Stand-in for Unity IAP's store: UnityPurchasing.Initialize and the store controller behind it. It
// answers every purchase unpaid; only a test's own call may set PayNextPurchase, and then the purchase
// gets a receipt that the game server stand-in verifies.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>Opens the store with the builder's products and reports to the listener at once.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.Products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var store = new StandInStore(listener, builder);
            listener.OnInitialized(store, store);
        }
    }

    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>Set by a test's own call only: the next purchase is paid. It clears itself.</summary>
        public static bool PayNextPurchase;

        private readonly IStoreListener listener;
        /// <summary>Paid transactions not yet confirmed, by transaction id.</summary>
        private readonly Dictionary<string, Product> pending = new Dictionary<string, Product>();

        public ProductCollection products { get; private set; }

        internal StandInStore(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            products = new ProductCollection(builder.Products.ConvertAll(d => new Product(d)));
        }

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            var pay = PayNextPurchase;
            PayNextPurchase = false;
            if (product == null)
            {
                listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (!pay)
            {
                EngineHost.Print("Store: " + productId + " not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }

            var transactionId = Guid.NewGuid().ToString("N");
            var bought = new Product(product.definition, Receipt(product.definition, transactionId), transactionId);
            pending[transactionId] = bought;
            EngineHost.Print("Store: " + productId + " paid, transaction " + transactionId);
            if (listener.ProcessPurchase(new PurchaseEventArgs(bought)) == PurchaseProcessingResult.Complete)
            {
                ConfirmPendingPurchase(bought);
            }
        }

        /// <summary>Closes a paid transaction; the store keeps no other record of it.</summary>
        public void ConfirmPendingPurchase(Product product)
        {
            if (product != null && product.transactionID != null && pending.Remove(product.transactionID))
            {
                EngineHost.Print("Store: transaction " + product.transactionID + " confirmed");
            }
        }

        /// <summary>The receipt the game server stand-in verifies (GameServer Server.Purchase).</summary>
        private static string Receipt(ProductDefinition definition, string transactionId)
        {
            return new JObject
            {
                ["Store"] = "StandIn",
                ["TransactionID"] = transactionId,
                ["Payload"] = definition.storeSpecificId + ":" + transactionId + ":paid",
            }.ToString(Formatting.None);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ? (T)(object)this : default(T);
        }

        /// <summary>Only consumables are sold, so there is never anything to restore.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            callback(true);
        }

        /// <summary>No purchase is ever deferred here, so the listener is never called.</summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
        }
    }
}
