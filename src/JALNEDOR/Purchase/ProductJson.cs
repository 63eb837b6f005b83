using JALNEDOR.Json;

namespace JALNEDOR.Purchase
{
    /// <summary>
    /// The server's GetProductList reply: every product on sale.
    /// </summary>
    [System.Serializable]
    public class ProductJson : JsonBase
    {
        public ProductDto[] productList;
    }
}
