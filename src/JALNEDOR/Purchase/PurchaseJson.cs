using JALNEDOR.Json;

namespace JALNEDOR.Purchase
{
    /// <summary>
    /// The server's Purchase reply: the receipt check's PurchaseStatus and the product bought.
    /// </summary>
    [System.Serializable]
    public class PurchaseJson : JsonBase
    {
        public int status;
        public string productId;
    }
}
