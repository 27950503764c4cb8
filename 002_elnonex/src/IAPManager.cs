/*
 * Connects the game's product settings to Unity IAP and carries each purchase from request to
 * reward. SetIapSettingsData builds an IAPSettings object with OnIapSettingsLoadingFinished as its
 * callback, and that callback registers the consumable products, creates the receipt validator and
 * starts UnityPurchasing.Initialize. Unity IAP then reports back through the IStoreListener
 * methods: OnInitialized stores the controller, and ProcessPurchase or OnPurchaseFailed handles
 * each purchase outcome. A purchase begins when an IAP_RequestPurchaseProduct game event carrying
 * a product id string reaches HandlePurchaseProduct, which looks up the setting and asks the
 * controller to buy it.
 */
using ELNONEX;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.RB;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;


/// <summary>
/// Unity IAP calls back into OnInitialized, OnInitializeFailed, ProcessPurchase and
/// OnPurchaseFailed through the IStoreListener interface.
/// </summary>
public class IAPManager : IStoreListener
{
    /// <summary>
    /// Null until OnInitialized stores the controller handed in by Unity IAP.
    /// </summary>
    IStoreController controller;
    private GameEventListener m_eventListener;
    /// <summary>
    /// Gates PurchaseProduct; OnInitializeFailed clears it.
    /// </summary>
    private bool m_isInitilized;
    public IStoreController IAPController
    {
        get { return controller; }
    }

    public bool m_IsInitilized
    {
        get { return m_isInitilized; }
    }

    private InitializationFailureReason m_initFailureReason;

    public InitializationFailureReason InitFailureReason
    {
        get { return m_initFailureReason; }
    }

    private IAPSettings m_iapSettings;

    public IAPSettings.Setting[] Settings
    {
        get
        {
            // Dereferences m_iapSettings, so SetIapSettingsData must have run first.
            return m_iapSettings.DataObj.datas;
        }
    }

    public IAPSettings IAPSettings
    {
        get
        {
            return m_iapSettings;
        }
    }

    public void SetIapSettingsData(IAPSettings.DataObject data)
    {
        // Each call replaces the settings object, and the new one gets
        // OnIapSettingsLoadingFinished as its callback.
        m_iapSettings = new IAPSettings(OnIapSettingsLoadingFinished);
        m_iapSettings.SetData(data);
    }

    void OnIapSettingsLoadingFinished()
    {
        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        // An empty settings list still initializes purchasing, only with no products.
        if (m_iapSettings.GetCount() > 0)
        {
            IAPSettings.Setting setting = null;
            for (int i = 0; i < m_iapSettings.DataObj.datas.Length; i++)
            {
                setting = m_iapSettings.DataObj.datas[i];
                // Only Purchase, PurchaseCar and DailyDeal settings are registered; every other
                // product type is left out of the store catalog.
                if (setting.productEnumType == IAPSettings.EProductType.Purchase
                    || setting.productEnumType == IAPSettings.EProductType.PurchaseCar ||
                    setting.productEnumType == IAPSettings.EProductType.DailyDeal)
                {
                    // Each product is consumable and known to the game by productId, which maps to
                    // androidProductId on Google Play and to iosProductId on the Apple App Store.
                    builder.AddProduct(setting.productId, ProductType.Consumable, new IDs
                    {
                        {
                            setting.androidProductId, GooglePlay.Name
                        },
                        {
                            setting.iosProductId, AppleAppStore.Name  //Apple store ID
                        }
                    });
                }
            }
        }

        // The validator checks receipts in ProcessPurchase against the tangle data and the app's
        // bundle identifier. It is assigned before Initialize is called, so it exists before any
        // store callback can arrive.
        m_validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        // Initialization finishes asynchronously, and the result arrives in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);

        // This null check, together with the matching one in OnInitialized, keeps repeated
        // settings loads from registering HandlePurchaseProduct more than once.
        if (m_eventListener == null)
        {
            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.IAP_RequestPurchaseProduct, HandlePurchaseProduct);
            m_isInitilized = true;
        }

    }

    /// <summary>
    /// Destroys the listener so purchase request events no longer reach HandlePurchaseProduct.
    /// </summary>
    void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        this.controller = controller;

        // Logs every product id with its availability; an empty catalog logs nothing.
        var allproducts = this.controller.products.all;
        if (allproducts != null && allproducts.Length > 0)
        {
            RiDebug.Log("Products Content:");
            for (int i = 0; i < allproducts.Length; i++)
            {
                RiDebug.Log(string.Format("id: {0}, avaliable: {1}", allproducts[i].definition.id,
                    allproducts[i].availableToPurchase));
            }
        }

        if (m_eventListener == null)
        {
            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.IAP_RequestPurchaseProduct, HandlePurchaseProduct);
        }
        m_isInitilized = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        m_isInitilized = false;
        m_initFailureReason = error;
        Debug.LogError("IAPManager.OnInitializeFailed() = " + error);
    }

    /// <summary>
    /// Looks up the setting by the purchased definition id, validates the receipt, then scans the
    /// validated receipts for a Google Play or Apple receipt whose productID equals
    /// setting.productId. A Google match keeps its purchaseToken for server fulfillment, while an
    /// Apple match leaves the token empty. Every path returns Complete, so the store treats the
    /// transaction as finished whether or not anything was granted.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // A product has been purchased by this user.
        var receipt = string.Empty;
        var res = false;
        var setting = m_iapSettings.GetSettingByProductId(e.purchasedProduct.definition.id);
        try
        {
            // Validate throws IAPSecurityException for a receipt that fails the check, and the
            // catch below turns that into an early Complete.
            IPurchaseReceipt[] allReceipts = m_validator.Validate(e.purchasedProduct.receipt);
            foreach (IPurchaseReceipt receipt_ in allReceipts)
            {
                var google = receipt_ as GooglePlayReceipt;
                if (google != null)
                {
                    RiDebug.LogColorFormat("Purchase", "blue",
                        "Definition ID:{0},\n Receipt :{1},\n Product ID:{2},\n Purchase Date:{3},\n Transaction ID:{4},\n Purchase State:{5},\n Purchase Token:{6},\n Setting ProductId:{7}"
                        , e.purchasedProduct.definition.id, e.purchasedProduct.receipt, google.productID,
                        google.purchaseDate, google.transactionID, google.purchaseState, google.purchaseToken,
                        setting.productId
                    );
                    // Example: with setting.productId "gems1" and a Google receipt whose productID
                    // is also "gems1", receipt becomes that purchase token and the scan stops; any
                    // other productID lets the scan continue.
                    if (setting.productId == google.productID)
                    {
                        receipt = google.purchaseToken;
                        res = true;
                        break;
                    }
                }

                AppleInAppPurchaseReceipt apple = receipt_ as AppleInAppPurchaseReceipt;
                if (apple != null)
                {
                    RiDebug.Log(apple.originalTransactionIdentifier);
                    RiDebug.Log(apple.subscriptionExpirationDate);
                    RiDebug.Log(apple.cancellationDate);
                    RiDebug.Log(apple.quantity);
                    if (setting.productId == apple.productID)
                    {
                        res = true;
                        break;
                    }
                }
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            // The transaction is closed without granting content or showing a dialog.
            return PurchaseProcessingResult.Complete;
        }

        if (res)
        {
            if (setting != null)
            {
                // Bills purchases go to the server through IapFulfillPurchase with the token,
                // currency code and price. Coins purchases add setting.amount coins to the local
                // player directly. Any other item type grants nothing here.
                switch (setting.purchaseEnumType)
                {
                    case IAPSettings.EItemType.Bills:
                        IapFulfillPurchase.Send(
                            setting.productId
                            , receipt
                            , e.purchasedProduct.metadata.isoCurrencyCode
                            , setting.price
                            );
                        break;
                    case IAPSettings.EItemType.Coins:
                        Services.Get<PlayerManager>().GetLocalPlayer().AddCoin(setting.amount, "purchase", setting.productId);
                        break;
                }
            }
        }
        else
        {
            RiDebug.LogError("invalid purchase");
            // A purchase with no matching receipt sends IAP_UnlockContent with no data, the same
            // event OnPurchaseFailed sends, and then shows the localized dialog.
            Services.Get<EventManager>().SendEvent((int)EGameEvents.IAP_UnlockContent, null);
            PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
            {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(74));
                p_popup.SetBodyText(LocalizationManager.Localize(75));
            }, false);
        }
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Sends IAP_UnlockContent and shows a dialog whose body text comes from
    /// GetPurchaseFailureMessage.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // Purchasing was not successful.
        Services.Get<EventManager>().SendEvent((int)EGameEvents.IAP_UnlockContent, null);
        PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
        {
            p_popup.transform.SetAsLastSibling();
            p_popup.SetTitleText(LocalizationManager.Localize(74));
            p_popup.SetBodyText(GetPurchaseFailureMessage(p));
        }, false);
    }

    /// <summary>
    /// UserCancelled gets text 191 alone. Every other reason, including unlisted ones through
    /// default, gets text 52 followed by the enum name; for example, PaymentDeclined yields
    /// Localize(52) + " : PaymentDeclined".
    /// </summary>
    private string GetPurchaseFailureMessage(PurchaseFailureReason p)
    {
        switch (p)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
            case PurchaseFailureReason.ExistingPurchasePending:
            case PurchaseFailureReason.ProductUnavailable:
            case PurchaseFailureReason.SignatureInvalid:
            case PurchaseFailureReason.PaymentDeclined:
                return LocalizationManager.Localize(52) + " : " + p.ToString();
            case PurchaseFailureReason.UserCancelled:
                return LocalizationManager.Localize(191);
            case PurchaseFailureReason.DuplicateTransaction:
                return LocalizationManager.Localize(52) + " : " + p.ToString();
            default:
                return LocalizationManager.Localize(52) + " : " + p.ToString();
        }
    }

    /// <summary>
    /// Does nothing before m_isInitilized is set. Otherwise it asks the store to buy the product
    /// registered under p_setting.productId, and the outcome arrives in ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    public void PurchaseProduct(IAPSettings.Setting p_setting)
    {
        if (!m_isInitilized)
            return;

        controller.InitiatePurchase(p_setting.productId);
    }

    EventResult HandlePurchaseProduct(object eventData)
    {
        // The event payload must be a product id string; a null payload is ignored and a payload
        // of any other type throws on the cast.
        string productId = eventData == null ? null : (string)eventData;
        if (productId == null)
            return null;

        // Unknown ids are ignored, and the handler returns null on every path.
        var setting = m_iapSettings.GetSettingByProductId(productId);
        if (setting == null)
        {
            return null;
        }

        PurchaseProduct(setting);
        return null;
    }

    private CrossPlatformValidator m_validator;

    /// <summary>
    /// The loaded settings as JSON text; null before any are loaded.
    /// </summary>
    public string m_IapSettingJsonStr
    {
        get
        {
            // The data object is serialized again with JsonUtility on each read.
            return (m_iapSettings != null && m_iapSettings.DataObj != null) ? JsonUtility.ToJson(m_iapSettings.DataObj) : null;
        }
    }
}
