/*
 * Callbacks that report the success or failure of purchase setup, of each purchase and of
 * restoring transactions. OnProcessPurchase and OnRegisterPurchaseDeferred pass on the store's own
 * event and product objects.
 */
using UnityEngine.Purchasing;

namespace JALNEDOR.Purchase
{
    /// <summary>
    /// What PurchaseManager reports to the game (MainManager implements it).
    /// </summary>
    public interface IPurchaseListener
    {
        void OnInitializeSeccess(ProductJson json);
        void OnInitializeFailed(string error);
        void OnPurchaseSeccess(PurchaseJson purchaseJson);
        void OnPurchaseFailed(string error);
        void OnProcessPurchase(PurchaseEventArgs e);
        void OnRegisterPurchaseDeferred(Product product);
        void OnRestoreTransactionsSuccess(bool result);
        void OnRestoreTransactionsFailed(string error);
    }
}
