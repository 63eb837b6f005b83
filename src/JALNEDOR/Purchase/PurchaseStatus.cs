namespace JALNEDOR.Purchase
{
    /// <summary>
    /// Result of the server's receipt check (PurchaseJson.status). 0, also a missing status, is Failed.
    /// </summary>
    public enum PurchaseStatus
    {
        Failed = 0,
        Purchased = 1,
        Canceled = 2,
        Refunded = 3,
        Consumed = 4,
        Tester = 5,
    }
}
