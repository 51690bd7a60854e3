// Stand-in for Unity IAP (UnityEngine.Purchasing), not Unity's code: written from the game's calls.
// The purchase result the game reads and a store that declines every purchase: nothing is paid here.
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
        public ProductDefinition definition { get; }
        /// <summary>
        /// This is never set, so it is always false here; in Unity IAP a purchased product carries
        /// its store receipt.
        /// </summary>
        public bool hasReceipt { get; }
        public Product(ProductMetadata metadata) { this.metadata = metadata; }
        public Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public class ProductCollection
    {
        readonly System.Collections.Generic.List<Product> all = new System.Collections.Generic.List<Product>();
        internal ProductCollection(System.Collections.Generic.List<ProductDefinition> definitions)
        {
            // Every product here gets empty price and currency strings, where Unity IAP fills them
            // from the store.
            foreach (var d in definitions) all.Add(new Product(d, new ProductMetadata("", "")));
        }
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly System.Collections.Generic.List<ProductDefinition> products = new System.Collections.Generic.List<ProductDefinition>();
        /// <summary>
        /// The modules passed in are ignored here.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
    }

    /// <summary>The store: its products have no receipt, and every purchase asked for is declined (nothing is paid here).</summary>
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // OnInitialized runs at once, inside this call, with null extensions; Unity IAP calls
            // back later, asynchronously, with an extension provider.
            listener.OnInitialized(new Store(listener, new ProductCollection(builder.products)), null);
        }

        class Store : IStoreController
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }
            public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }
            public void InitiatePurchase(string productId) { listener.OnPurchaseFailed(products.WithID(productId), PurchaseFailureReason.PaymentDeclined); }
        }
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
