namespace JALNEDOR.Purchase
{
    /// <summary>
    /// One product of the server's list. id is the server's record id (sent with a receipt),
    /// productId the store product id and productType a UnityEngine.Purchasing.ProductType value.
    /// </summary>
    [System.Serializable]
    public class ProductDto
    {
        public int id;
        public string productId;
        public int productType;
    }
}
