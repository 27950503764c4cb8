// Stand-in for Unity IAP (UnityEngine.Purchasing): the store stand-in. It initialises with the products the game
// configured, but answers every purchase unpaid (PaymentDeclined) — unless a test's own call to
// TestStore.ApproveNextPurchase(productId) has approved it, in which case ProcessPurchase receives a receipt that
// the stand-in store signs and the CrossPlatformValidator stand-in checks.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController(listener, builder.products);
            EngineRuntime.RunNextFrame(() => listener.OnInitialized(controller, new ExtensionProvider()));
        }
    }

    // For tests: the only way a purchase succeeds in the stand-in store.
    public static class TestStore
    {
        static readonly List<string> s_Approved = new List<string>();

        public static void ApproveNextPurchase(string productId)
        {
            lock (s_Approved)
                s_Approved.Add(productId);
        }

        internal static bool TakeApproval(string productId)
        {
            lock (s_Approved)
                return s_Approved.Remove(productId);
        }
    }

    sealed class StoreController : IStoreController
    {
        readonly IStoreListener m_Listener;

        public StoreController(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            m_Listener = listener;
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in definitions)
                products.Add(new Product(definition));
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(products.WithID(productId), "");
        }

        public void InitiatePurchase(string productId, string payload)
        {
            InitiatePurchase(products.WithID(productId), payload);
        }

        public void InitiatePurchase(Product product)
        {
            InitiatePurchase(product, "");
        }

        public void InitiatePurchase(Product product, string payload)
        {
            if (product == null)
            {
                EngineRuntime.RunNextFrame(() => m_Listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (!TestStore.TakeApproval(product.definition.id))
            {
                EngineRuntime.RunNextFrame(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                return;
            }
            product.SetReceipt(Security.StoreSignature.MakeReceipt(product.definition));
            EngineRuntime.RunNextFrame(() => m_Listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }
    }

    sealed class ExtensionProvider : IExtensionProvider
    {
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(string productId, string payload);
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    /// <summary>
    /// Unity IAP's IExtensionProvider offers GetExtension&lt;T&gt; for store-specific extensions,
    /// but this stub declares no members.
    /// </summary>
    public interface IExtensionProvider
    {
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return s_Instance;
        }

        /// <summary>
        /// The store argument is ignored and the one shared instance is returned, whereas in Unity
        /// it chooses which Android store the module targets.
        /// </summary>
        public static StandardPurchasingModule Instance(AppStore androidStore)
        {
            return s_Instance;
        }
    }

    public class ConfigurationBuilder
    {
        readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        /// <summary>
        /// Both module arguments are ignored here, whereas Unity's builder takes its store setup
        /// from the modules it is given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public HashSet<ProductDefinition> products
        {
            get { return new HashSet<ProductDefinition>(m_Products); }
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            m_Products.RemoveAll(p => p.id == id);
            string storeSpecificId = id;
            // Only a GooglePlay entry in storeIDs changes the store-specific id here, whereas
            // Unity picks the entry for the store the app is running on, so an AppleAppStore id
            // never takes effect in this stub.
            if (storeIDs != null)
                foreach (KeyValuePair<string, string> pair in storeIDs)
                    if (pair.Key == GooglePlay.Name)
                        storeSpecificId = pair.Value;
            m_Products.Add(new ProductDefinition(id, storeSpecificId, type));
            return this;
        }
    }

    // Store-specific product ids: the game writes { id, storeName } pairs.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_ByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
                m_ByStore[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return m_ByStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public enum AppStore
    {
        GooglePlay = 1
    }
}
