// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): receipts are signed by the store
// stand-in with a key made for this run (HMAC-SHA256); the validator accepts only receipts whose signature checks
// out with the key the tangle classes hand it, and throws IAPSecurityException for anything else.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
    static class StoreSignature
    {
        internal static readonly byte[] s_Key = RandomNumberGenerator.GetBytes(32);

        internal static string Sign(byte[] key, string payload)
        {
            using (HMACSHA256 hmac = new HMACSHA256(key))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(payload)));
        }

        // A Google Play style receipt: { Store, TransactionID, Payload: { json, signature } }.
        internal static string MakeReceipt(ProductDefinition definition)
        {
            string token = Guid.NewGuid().ToString("N");
            string json = JsonSerializer.Serialize(new
            {
                orderId = "GPA." + token.Substring(0, 16),
                packageName = Application.identifier,
                productId = definition.storeSpecificId,
                purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                purchaseState = 0,
                purchaseToken = token
            });
            string payload = JsonSerializer.Serialize(new { json, signature = Sign(s_Key, json) });
            return JsonSerializer.Serialize(new { Store = GooglePlay.Name, TransactionID = token, Payload = payload });
        }
    }

    public class CrossPlatformValidator
    {
        readonly byte[] m_GoogleKey;
        readonly string m_GoogleBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
            : this(googlePublicKey, appleRootCert, appBundleId, appBundleId)
        {
        }

        /// <summary>
        /// The Apple root certificate and the Apple bundle id are ignored in this stub.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string googleBundleId, string appleBundleId)
        {
            m_GoogleKey = googlePublicKey;
            m_GoogleBundleId = googleBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            try
            {
                using (JsonDocument receipt = JsonDocument.Parse(unityIAPReceipt ?? ""))
                {
                    string store = receipt.RootElement.GetProperty("Store").GetString();
                    // Only Google Play receipts pass here; Unity's validator also validates Apple
                    // App Store receipts.
                    if (store != GooglePlay.Name)
                        throw new IAPSecurityException("Unsupported store: " + store);
                    using (JsonDocument payload = JsonDocument.Parse(receipt.RootElement.GetProperty("Payload").GetString()))
                    {
                        string json = payload.RootElement.GetProperty("json").GetString();
                        string signature = payload.RootElement.GetProperty("signature").GetString();
                        if (m_GoogleKey == null || signature != StoreSignature.Sign(m_GoogleKey, json))
                            throw new InvalidSignatureException();
                        using (JsonDocument data = JsonDocument.Parse(json))
                        {
                            JsonElement root = data.RootElement;
                            string packageName = root.GetProperty("packageName").GetString();
                            if (m_GoogleBundleId != null && packageName != m_GoogleBundleId)
                                throw new InvalidBundleIdException();
                            return new IPurchaseReceipt[]
                            {
                                new GooglePlayReceipt(
                                    root.GetProperty("productId").GetString(),
                                    root.GetProperty("orderId").GetString(),
                                    packageName,
                                    root.GetProperty("purchaseToken").GetString(),
                                    DateTimeOffset.FromUnixTimeMilliseconds(root.GetProperty("purchaseTime").GetInt64()).UtcDateTime,
                                    (GooglePurchaseState)root.GetProperty("purchaseState").GetInt32())
                            };
                        }
                    }
                }
            }
            catch (IAPSecurityException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new InvalidReceiptDataException(e.Message);
            }
        }
    }

    // The verification keys the validator is built with: here the store stand-in's key for this run.
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return (byte[])StoreSignature.s_Key.Clone();
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            // Empty in this stub; Unity's generated AppleTangle returns the Apple root certificate
            // data.
            return new byte[0];
        }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string productID, string transactionID, string packageName, string purchaseToken, DateTime purchaseTime, GooglePurchaseState purchaseState)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.packageName = packageName;
            this.purchaseToken = purchaseToken;
            purchaseDate = purchaseTime;
            this.purchaseState = purchaseState;
        }

        public string productID { get; }
        public string transactionID { get; }
        public string packageName { get; }
        public string purchaseToken { get; }
        public DateTime purchaseDate { get; }
        public GooglePurchaseState purchaseState { get; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public int quantity { get; internal set; }
        public string productID { get; internal set; }
        public string transactionID { get; internal set; }
        public string originalTransactionIdentifier { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public DateTime subscriptionExpirationDate { get; internal set; }
        public DateTime cancellationDate { get; internal set; }
    }

    public enum GooglePurchaseState
    {
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException()
        {
        }

        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class InvalidSignatureException : IAPSecurityException
    {
    }

    public class InvalidBundleIdException : IAPSecurityException
    {
    }

    public class InvalidReceiptDataException : IAPSecurityException
    {
        public InvalidReceiptDataException(string message) : base(message)
        {
        }
    }
}
