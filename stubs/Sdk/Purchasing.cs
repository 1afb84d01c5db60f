/*
 * Stand-in for Unity IAP (UnityEngine.Purchasing): a fake store that sells the products of
 * Resources/IAPProductCatalog.json at their yen prices. It refuses every purchase as unpaid, and a
 * restore reports success and restores nothing. Only the members the game calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0,
    }

    public enum FakeStoreUIMode
    {
        StandardUser,
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable,
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public class StandardPurchasingModule
    {
        private StandardPurchasingModule()
        {
        }

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }

        public static StandardPurchasingModule Instance()
        {
            // Each call here builds a new module, where Unity's Instance() hands back one shared
            // module; ConfigurationBuilder.Instance ignores the module either way.
            return new StandardPurchasingModule();
        }
    }

    public class IDs
    {
        // The fake store sells by the product id, so the store-specific ids are not kept.
        public void Add(string id, params string[] stores)
        {
        }
    }

    public class ConfigurationBuilder
    {
        private readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();

        // The products in the order they were added.
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public T Configure<T>()
        {
            // Whatever T is asked for, the one Google Play configuration is cast to it, so any
            // other configuration type throws InvalidCastException here, where Unity returns the
            // configuration of the store asked for.
            return (T)(object)googlePlay;
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            return AddProduct(id, type);
        }

        private class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            // The fake store checks no receipts, so it needs no key.
            public void SetPublicKey(string key)
            {
            }
        }
    }

    public class StoreID
    {
        internal StoreID(string store, string id)
        {
            this.store = store;
            this.id = id;
        }

        public string store { get; }
        public string id { get; }
    }

    public class ProductCatalogItem
    {
        internal ProductCatalogItem(string id, ProductType type, List<StoreID> storeIDs,
            string title, string description, decimal price)
        {
            this.id = id;
            this.type = type;
            allStoreIDs = storeIDs;
            Title = title;
            Description = description;
            Price = price;
        }

        public string id { get; }
        public ProductType type { get; }
        public ICollection<StoreID> allStoreIDs { get; }

        // What the store hands on at initialization: defaultDescription and googlePrice.num (yen).
        internal string Title { get; }
        internal string Description { get; }
        internal decimal Price { get; }
    }

    public class ProductCatalog
    {
        private ProductCatalog(List<ProductCatalogItem> items)
        {
            allProducts = items;
        }

        public ICollection<ProductCatalogItem> allProducts { get; }

        // Reads Resources/IAPProductCatalog.json from the build output.
        public static ProductCatalog LoadDefaultCatalog()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "IAPProductCatalog.json");
            using JsonDocument document = JsonDocument.Parse(File.ReadAllText(path));
            var items = new List<ProductCatalogItem>();
            foreach (JsonElement product in document.RootElement.GetProperty("products").EnumerateArray())
            {
                List<StoreID> storeIDs = product.GetProperty("storeIDs").EnumerateArray()
                    .Select(s => new StoreID(s.GetProperty("store").GetString(), s.GetProperty("id").GetString())).ToList();
                JsonElement description = product.GetProperty("defaultDescription");
                items.Add(new ProductCatalogItem(product.GetProperty("id").GetString(), (ProductType)product.GetProperty("type").GetInt32(),
                    storeIDs, description.GetProperty("title").GetString(), description.GetProperty("description").GetString(),
                    product.GetProperty("googlePrice").GetProperty("num").GetDecimal()));
            }
            return new ProductCatalog(items);
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(decimal localizedPrice, string localizedTitle, string localizedDescription)
        {
            this.localizedPrice = localizedPrice;
            this.localizedTitle = localizedTitle;
            this.localizedDescription = localizedDescription;
        }

        public decimal localizedPrice { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        /// <summary>
        /// Fixed at JPY, where Unity IAP takes the currency code from the store's product data.
        /// </summary>
        public string isoCurrencyCode => "JPY";
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Every product is purchasable here, where Unity IAP takes availability from the store.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; }

        // The product with that id, or null.
        public Product WithID(string id)
        {
            foreach (Product product in all)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        // On the next frame: the builder's products, priced from the catalogue, go to the listener.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            World.NextFrame(() =>
            {
                Dictionary<string, ProductCatalogItem> catalogue = ProductCatalog.LoadDefaultCatalog().allProducts.ToDictionary(item => item.id);
                // A builder product with no catalogue entry throws KeyNotFoundException inside
                // this frame callback, and neither OnInitialized nor OnInitializeFailed reaches
                // the listener.
                Product[] products = builder.products.Select(definition => new Product(definition,
                    new ProductMetadata(catalogue[definition.id].Price, catalogue[definition.id].Title, catalogue[definition.id].Description))).ToArray();
                Console.WriteLine("[IAP] initialized with " + products.Length + " products");
                listener.OnInitialized(new FakeStore(listener, new ProductCollection(products)), new FakeExtensions());
            });
        }
    }

    // The store controller handed to the listener.
    internal class FakeStore : IStoreController
    {
        // The store is unpaid. No stand-in code ever sets this to true: only a test does, by
        // reflection, from tests/.
#pragma warning disable CS0649
        private static bool paid;
#pragma warning restore CS0649

        private readonly IStoreListener listener;

        internal FakeStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        // On the next frame: refused as unpaid (OnPurchaseFailed), or, when paid, ProcessPurchase.
        public void InitiatePurchase(Product product)
        {
            string id = product.definition.id;
            Console.WriteLine("[IAP] purchase " + id + " for " + product.metadata.localizedPrice.ToString(CultureInfo.InvariantCulture) + " JPY");
            World.NextFrame(() =>
            {
                if (paid)
                {
                    Console.WriteLine("[IAP] purchase " + id + " paid");
                    // The result ProcessPurchase returns is dropped, whereas Unity IAP keeps a
                    // Pending purchase open until it is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Console.WriteLine("[IAP] purchase " + id + " refused: unpaid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            });
        }
    }

    // The store extensions: the Apple one restores nothing, successfully.
    internal class FakeExtensions : IExtensionProvider, IAppleExtensions
    {
        public T GetExtension<T>()
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Console.WriteLine("[IAP] restore transactions: nothing to restore");
            World.NextFrame(() => callback(true));
        }
    }
}
