/*
 * Shows one paid car offer and runs its purchase through game events. Setup fills the car image,
 * names, info text and localized price from an IAP setting, using garage and car-resource lookups
 * keyed by the setting's car id. Setup must run before the purchase button is used, because the
 * click sends m_IAPSetting.productId and the fulfillment handler reads m_resSetting.id. A click
 * subscribes for fulfillment, shows the reconnect box and requests the purchase. The handler then
 * unsubscribes and either completes the purchase or hides the box, and OnDestroy releases the
 * listener.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.RB.Data;
using TMPro;
using ELNONEX.HTTPRequests;
using ELNONEX.Event;

public class GaragePurchaseTemplate : MonoBehaviour
{
    [SerializeField]
    private Image m_imageCar;
    [SerializeField]
    private RectTransform m_transCarName;
    [SerializeField]
    private TextMeshProUGUI m_textCarName;
    [SerializeField]
    private RectTransform m_transCarSubName;
    [SerializeField]
    private TextMeshProUGUI m_textCarSubName;
    [SerializeField]
    private TextMeshProUGUI m_textInfo;
    [SerializeField]
    private TextMeshProUGUI m_textPrice;

    /// <summary>
    /// Set by Setup and read later by the click and fulfillment handlers, so these three fields
    /// stay null until Setup has run.
    /// </summary>
    private IAPSettings.Setting m_IAPSetting;
    private CarResSettings.Setting m_resSetting;
    private SingleCarDataRoot m_carSetting;
    /// <summary>
    /// Created with the component and nulled in OnDestroy; every subscription in this class goes
    /// through it.
    /// </summary>
    private EventListener m_listener = new EventListener();

    public void Setup(IAPSettings.Setting setting)
    {
        m_IAPSetting = setting;
        m_carSetting = ELNONEX.Utils.Services.Get<GarageService>().GetCarInfoById(setting.carId);
        m_resSetting = ELNONEX.Utils.Services.Get<CarResSettings>().GetSetting(setting.carId);

        ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(setting.imageBackground, setting.imageAtlas, m_imageCar, "atlas");
        m_textCarName.text = m_carSetting.translated.display_name;
        m_textCarSubName.text = m_carSetting.translated.sub_name;
        m_textInfo.text = setting.info;

        // Localized entry 188 is used as a format string with the price as argument {0}.
        m_textPrice.text = string.Format(ELNONEX.LocalizationManager.Localize(188), setting.price.ToString());
    }

    public void OnButtonPurchaseClick()
    {
        // Subscribes before the purchase request goes out, so a reply that is raised during
        // SendEvent is not missed.
        m_listener.ListenForEvent(EGameEvents.IAP_Purchase_Paid_Fulfilled, OnPurchaseFulfilled);
        ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Show_Reconnect_Message_Box, true);
        ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.IAP_Purchase_Paid, m_IAPSetting.productId);
    }
    private EventResult OnPurchaseFulfilled(object evtData)
    {
        // Unsubscribes first, so each click handles at most one fulfillment event.
        m_listener.StopListeningForEvent(EGameEvents.IAP_Purchase_Paid_Fulfilled);
        
        // Non-null data is treated as a successful payment; null hides the reconnect box without
        // granting anything.
        if (evtData != null)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Car_Purchase_Succeed, m_resSetting.id);  // send purchase success

            // Re-requests the inventory so the newly bought car is loaded.
            GetInventory.Send();
            
            // When no garage slot is free, an extra slot is added to the local player, if one
            // exists, so the purchased car has somewhere to go.
            if (ELNONEX.Utils.Services.Get<GarageService>().GetFreeSlotCount() <= 0)
            {
                var player = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false);
                
                if (player != null)
                    player.AddGarageExtraSlot();
            }
        }
        else
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Show_Reconnect_Message_Box, false);
        }
        return null;
    }

    void OnDestroy()
    {
        // The null check makes a second OnDestroy call harmless.
        if (m_listener != null)
        {
            m_listener.Destroy();
            m_listener = null;
        }
    }
}
