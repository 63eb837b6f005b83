/*
 * Builds Unity IAP product descriptions from server DTOs. Each one holds a name, a type and only
 * the store ID for the platform the code runs on, which the constructor picks from
 * Application.platform.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace JALNEDOR.Purchase
{
    public class ProductParameter
    {
        public ProductParameter(string name, ProductType productType, string googlePlayProductKey, string appleAppStoreProductKey, string unityEditorProductKey)
        {
            this.Name = name;
            this.ProductType = productType;

            //Product IDs 生成
            IDs = new IDs();
            // Only the running platform's key is added. Platforms not listed here, such as a
            // Windows player, leave IDs empty.
            switch (Application.platform)
            {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.WindowsEditor:
                    if (!string.IsNullOrEmpty(unityEditorProductKey))
                    {
                        IDs.Add(unityEditorProductKey, new string[] { "UnityEditor" });
                    }
                    break;

                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXDashboardPlayer:
                case RuntimePlatform.IPhonePlayer:
                    if (!string.IsNullOrEmpty(appleAppStoreProductKey))
                    {
                        IDs.Add(appleAppStoreProductKey, new string[] { "AppleAppStore" });
                    }
                    break;

                case RuntimePlatform.Android:
                    if (!string.IsNullOrEmpty(googlePlayProductKey))
                    {
                        IDs.Add(googlePlayProductKey, new string[] { "GooglePlay" });
                    }
                    break;
            }
        }

        public string Name { get; private set; }

        public ProductType ProductType { get; private set; }

        public IDs IDs { get; private set; }

        public static ProductParameter[] ToProductParameter(ProductDto[] dto)
        {
            // A null or empty input yields null rather than an empty array.
            if (dto == null || dto.Length == 0) return null;
            var products = dto.Length;
            var parameters = new ProductParameter[products];

            for (int productCount = 0; productCount < products; productCount++)
            {
                var product = dto[productCount];
                // A null DTO leaves a null slot at the same index, so the result keeps the input's
                // length and order, but callers must skip nulls.
                if (product == null) continue;

                // productId serves as the name and as both store keys. The editor key is a fixed
                // non-empty literal, so in the editor every product gets an ID.
                parameters[productCount] = new ProductParameter(
                        product.productId,
                        (ProductType)product.productType,
                        product.productId,
                        product.productId,
                        "dummy"
                    );
            }

            return parameters;
        }
    }
}
