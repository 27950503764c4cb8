// Stand-in for Unity IAP's products (UnityEngine.Purchasing.Product, ProductDefinition, ProductMetadata,
// ProductCollection, PurchaseEventArgs) and its enums: the values the store stand-in hands the game.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            // Price metadata is fixed at USD and zero in this stub; in Unity it comes from the
            // store.
            metadata = new ProductMetadata("USD", 0m);
        }

        internal void SetReceipt(string receipt)
        {
            this.receipt = receipt;
            transactionID = Guid.NewGuid().ToString("N");
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Always true in this stub; in Unity it reflects what the store reported for the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string transactionID { get; private set; }
        public string receipt { get; private set; }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }

        public override bool Equals(object obj)
        {
            return obj is ProductDefinition other && other.id == id;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string currencyCode, decimal localizedPrice)
        {
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class ProductCollection
    {
        readonly List<Product> m_Products;

        internal ProductCollection(List<Product> products)
        {
            m_Products = products;
        }

        public Product[] all { get { return m_Products.ToArray(); } }

        public Product WithID(string id)
        {
            return m_Products.Find(p => p.definition.id == id);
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

    public enum ProductType
    {
        Consumable = 0
    }

    public enum PurchaseProcessingResult
    {
        Complete = 0
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0,
        ExistingPurchasePending = 1,
        ProductUnavailable = 2,
        SignatureInvalid = 3,
        UserCancelled = 4,
        PaymentDeclined = 5,
        DuplicateTransaction = 6,
        Unknown = 7
    }
}
