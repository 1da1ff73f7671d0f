// Stand-in for Unity IAP: a store with a small catalogue of titles and prices that initializes
// with the products asked for and answers every purchase unpaid. Only a test's own call
// (TestStore.PaysPurchases) makes it pay. No store or billing service behind it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public static class TestStore
    {
        /// <summary>Unpaid unless a test sets it.</summary>
        public static bool PaysPurchases;

        internal static Dictionary<string, (string title, string price)> Catalogue = new Dictionary<string, (string, string)>
        {
            ["hints_10"] = ("10 hints", "$0.99"),
            ["hints_25"] = ("25 hints", "$1.99"),
            ["hints_60"] = ("60 hints", "$3.99"),
            ["hints_150"] = ("150 hints", "$7.99"),
            ["hints_999"] = ("999 hints", "$19.99"),
            ["hints_1000"] = ("1000 hints", "$29.99"),
        };
    }

    public sealed class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId => id;
        public ProductType type { get; internal set; }
    }

    public sealed class ProductMetadata
    {
        public string localizedTitle { get; internal set; }
        public string localizedPriceString { get; internal set; }
    }

    public sealed class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public bool hasReceipt { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public sealed class ProductCollection
    {
        internal Product[] items;
        public Product[] all => items;
        public Product WithID(string id) => items.FirstOrDefault(p => p.definition.id == id);
    }

    public sealed class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public sealed class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public sealed class ConfigurationBuilder
    {
        internal readonly List<(string id, ProductType type)> products = new List<(string, ProductType)>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add((id, type)); return this; }
    }

    public static class UnityPurchasing
    {
        sealed class Store : IStoreController, IExtensionProvider
        {
            internal IStoreListener listener;
            internal int transactions;
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                Engine.Post(() =>
                {
                    if (!TestStore.PaysPurchases)
                    {
                        Debug.Log("[store] " + product.definition.id + ": not paid");
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    product.transactionID = "T" + (++transactions);
                    // The receipt holds only Store and TransactionID, without the Payload field
                    // that Unity IAP's unified receipt has.
                    product.receipt = "{\"Store\":\"stand-in\",\"TransactionID\":\"" + product.transactionID + "\"}";
                    if (product.definition.type != ProductType.Consumable) product.hasReceipt = true;
                    Debug.Log("[store] " + product.definition.id + ": paid");
                    // ProcessPurchase's result is ignored, so returning Pending leaves nothing
                    // open, unlike Unity IAP, which keeps a pending purchase until
                    // ConfirmPendingPurchase is called.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            store.products.items = builder.products.Select(p =>
            {
                bool known = TestStore.Catalogue.TryGetValue(p.id, out var entry);
                return new Product
                {
                    definition = new ProductDefinition { id = p.id, type = p.type },
                    metadata = new ProductMetadata { localizedTitle = known ? entry.title : "", localizedPriceString = known ? entry.price : "" },
                    availableToPurchase = known,
                };
            }).ToArray();
            // OnInitialized is called even when no requested id is in the catalogue, whereas Unity
            // IAP calls OnInitializeFailed with NoProductsAvailable when no product is available.
            Engine.Post(() => listener.OnInitialized(store, store));
        }
    }
}
