// Stand-in for Unity IAP (UnityEngine.Purchasing), not Unity's code: written from the game's calls.
// Only the purchase result the game reads; there is no billing here, so no purchase ever happens by itself.
namespace UnityEngine.Purchasing
{
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class Product
    {
        public ProductMetadata metadata { get; }
        public Product(ProductMetadata metadata) { this.metadata = metadata; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string isoCurrencyCode { get; }
        public ProductMetadata(string localizedPriceString, string isoCurrencyCode)
        {
            this.localizedPriceString = localizedPriceString; this.isoCurrencyCode = isoCurrencyCode;
        }
    }
}
