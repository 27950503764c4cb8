/*
 * Builds the in-game store screen and its product tiles from IAPSettings. The screen loads its
 * prefab and starts loading the settings; only when the loading callback runs does it find the
 * title and grid, fill them with Purchase tiles and subscribe to Lobby_StoreSetItem.
 * ProductFactory turns one setting into one tile, names the tile after the setting id and fills in
 * its amount, currency label, price and background. A tile click parses that name back into an id
 * to find the setting. It then either requests a store purchase or asks for confirmation before
 * doing a bill-for-coin exchange. Making the screen visible while IAP is not initialized opens an
 * error dialog whose button sends the player back to Garage.
 */
using ELNONEX.RB.Data;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;

namespace ELNONEX.UI
{
    // ------------------------
    // shopping
    // ------------------------
    public class ProductFactory
    {
        // ----------------------
        // privates
        // ----------------------
        private const string RES_PRODUCT = "Assets/Bundles/UIPrefabs/Lobby/IAPProduct.prefab";
        /// <summary>
        /// Exchange tiles use their own prefab, whose price text sits at Button/Text rather than
        /// Button/ImageCurrency/Text.
        /// </summary>
        private const string RES_EXCHANGE = "Assets/Bundles/UIPrefabs/Lobby/IAPExchange.prefab";

        // ----------------------
        // public functions
        // ----------------------
        public static GameObject Make(IAPSettings.Setting setting)
        {
            // Stays null for any product type other than Purchase or Exchange, so no tile is made
            // for it.
            GameObject retObj = null;

            switch (setting.productEnumType)
            {
                case IAPSettings.EProductType.Purchase:
                    retObj = MonoBehaviour.Instantiate(Services.Get<ResourceManager>().Load(RES_PRODUCT, "ui_prefabs") as GameObject);
                    SetupProductCommon(retObj, setting);
                    SetupProductPurchase(retObj, setting);
                    break;
                case IAPSettings.EProductType.Exchange:
                    retObj = MonoBehaviour.Instantiate(Services.Get<ResourceManager>().Load(RES_EXCHANGE, "ui_prefabs") as GameObject);
                    SetupProductCommon(retObj, setting);
                    SetupProductExchange(retObj, setting);
                    break;
            }

            return retObj;
        }

        // ------------------------
        // privates
        // ------------------------
        private static void SetupProductCommon(GameObject gameObj, IAPSettings.Setting setting)
        {
            if (null != gameObj)
            {
                // The tile name is the setting id as text, which OnProductClicked parses back with
                // int.Parse to find the setting.
                gameObj.name = setting.id.ToString();
                GameObjectUtils.FindChildByPath(gameObj, "TextTitle").GetComponent<TextMeshProUGUI>().text = setting.amount.ToString();
                // Any item type other than Coins is labelled as bills.
                GameObjectUtils.FindChildByPath(gameObj, "TextBody").GetComponent<TextMeshProUGUI>().text = setting.purchaseEnumType == IAPSettings.EItemType.Coins ? "COINS" : "BILLS";
            }
        }

        private static void SetupProductPurchase(GameObject gameObj, IAPSettings.Setting setting)
        {
            Product product = null;

            // The store product is looked up only after IAPManager reports it is initialized;
            // otherwise product stays null.
            if (Services.Get<IAPManager>().m_IsInitilized) product = Services.Get<IAPManager>().IAPController.products.WithID(setting.productId);

            if (null != gameObj)
            {
                // Shows "-" when there is no store product, and otherwise the store's localized
                // price after a dollar sign, for example "$0.99".
                GameObjectUtils.FindChildByPath(gameObj, "Button/ImageCurrency/Text").GetComponent<TextMeshProUGUI>().text = product == null ? string.Format("-") : string.Format("${0}", product.metadata.localizedPrice);
                GameObjectUtils.FindChildByPath(gameObj, "ImageBackground").GetComponent<Image>().sprite = Services.Get<ResourceManager>().LoadSprite(setting.imageBackground, setting.imageAtlas);
            }
        }

        private static void SetupProductExchange(GameObject gameObj, IAPSettings.Setting setting)
        {

            if (null != gameObj)
            {
                // Exchange tiles show the configured price as a bare number, for example "5", with
                // no currency sign.
                GameObjectUtils.FindChildByPath(gameObj, "Button/Text").GetComponent<TextMeshProUGUI>().text = string.Format("{0}" , setting.price.ToString());
                GameObjectUtils.FindChildByPath(gameObj, "ImageBackground").GetComponent<Image>().sprite = Services.Get<ResourceManager>().LoadSprite(setting.imageBackground, setting.imageAtlas);
            }
        }
    }

    public class LobbyShoppingUI : ScreenBase
    {
        // ------------------------
        // privates
        // ------------------------
        private IAPSettings m_iapSettings;
        /// <summary>
        /// CreateProducts does not set this field, so the first Purchase listing made when loading
        /// finishes leaves it at its default value.
        /// </summary>
        private IAPSettings.EProductType m_ShopType;

        private GameObject m_gridRoot;
        private TextMeshProUGUI m_TextTitle;

        // events
        GameEventListener m_eventListener = new GameEventListener();
        
        // ------------------------
        // constructor/destructor
        // ------------------------
        public LobbyShoppingUI() : base()
        {
            this.LoadScreen("Assets/Bundles/UIPrefabs/Lobby/LobbyShoppingUI.prefab", CanvasType.Normal, true, "ui_prefabs");

            m_iapSettings = new IAPSettings(OnIapSettinsLoadingFinished);
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // The base value is set before the check, and the check reads it back from the
                // base.
                base.Visible = value;

                if(base.Visible && !Services.Get<IAPManager>().m_IsInitilized)
                {
                    ManagerComponent<PopupManager>.Instance.LoadDialogBox(delegate (DialogueBoxUI p_popup)
                    {
                        p_popup.SetTitle(LocalizationManager.Localize(110));
                        p_popup.SetBodyText(Services.Get<IAPManager>().InitFailureReason.ToString());
                        p_popup.SetBtnText(LocalizationManager.Localize(16));
                        p_popup.SetBtnCb(() =>
                        {
                            Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Lobby_ChangePanel, LobbyButtonsUI.EButton.Garage);
                        } );
                        // Moving the popup to the last sibling draws it above its sibling UI
                        // elements.
                        p_popup.transform.SetAsLastSibling();
                    } );
                }
            }
        }

        /// <summary>
        /// The title, grid and event listener are set up only here, so Lobby_StoreSetItem events
        /// raised before the settings finish loading never reach SetStore.
        /// </summary>
        private void OnIapSettinsLoadingFinished()
        {
            m_TextTitle = GameObjectUtils.FindChild(this.Root, "TextTitle").GetComponent<TextMeshProUGUI>();
            m_gridRoot = GameObjectUtils.FindChildByPath(this.Root, "Grid");

            CreateProducts(IAPSettings.EProductType.Purchase);

            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent((int)EGameEvents.Lobby_StoreSetItem, SetStore);
        }

        // ------------------------
        // public functions
        // ------------------------
        public override void Destroy()
        {
            if (null != this.m_eventListener)
            {
                this.m_eventListener.Destroy();
                this.m_eventListener = null;
            }

            base.Destroy();
        }

        // ------------------------
        // private functions
        // ------------------------
        void CreateProducts(IAPSettings.EProductType _productType)
        {
            switch(_productType)
            {
                case IAPSettings.EProductType.Purchase:
                    m_TextTitle.text = "STORE";
                    break;
                case IAPSettings.EProductType.Exchange:
                    m_TextTitle.text = "EXCHANGE";
                    break;
            }

            int countOfProd = 0;

            m_gridRoot = GameObjectUtils.FindChildByPath(this.Root, "Grid");
            GameObject productGameObj = null;
            if (m_iapSettings.GetCount() > 0)
            {
                using (var iter = m_iapSettings.GetIter())
                {
                    while (iter.MoveNext())
                    {
                        // Only settings of the requested type become tiles, and countOfProd counts
                        // just those tiles for the width calculation.
                        if(iter.Current.productEnumType == _productType)
                        {
                            //add products
                            productGameObj = ProductFactory.Make(iter.Current);

                            //make callback to button
                            PointerEventTrigger.Get(productGameObj).OnClickGameObj = OnProductClicked;

                            GameObjectUtils.AddChild(this.m_gridRoot, productGameObj);

                            countOfProd++;
                        }
                    }
                }
            }

            //re-new the grid width
            RenewGridWidth(this.m_gridRoot, countOfProd);
        }

        void RenewGridWidth(GameObject gridGameObj, int count)
        {
            GridLayoutGroup gridLayout = gridGameObj.GetComponent<GridLayoutGroup>();
            Vector2 sizeDelta = gridGameObj.GetComponent<RectTransform>().sizeDelta;

            // Width is n cells plus n-1 gaps. For example, a cell width of 200, spacing of 20 and
            // 4 tiles give 200*4 + 20*3 = 860.
            sizeDelta.x = gridLayout.cellSize.x * count + gridLayout.spacing.x * (count - 1);
            gridGameObj.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        }

        void ClearGridChilds()
        {
            // Object.Destroy is deferred to the end of the frame, so childCount stays fixed while
            // this loop walks every index.
            for(int i = 0; i < this.m_gridRoot.transform.childCount; i++)
            {
                MonoBehaviour.Destroy(this.m_gridRoot.transform.GetChild(i).gameObject);
            }
        }

        // ------------------------
        // callbacks
        // ------------------------
        private void OnProductClicked(GameObject sender)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx((int)SoundManager.SFX_DEFINE.SFX_CLICK);

            // The name was set from setting.id in ProductFactory.SetupProductCommon; a name that
            // is not a number makes int.Parse throw.
            int productId = int.Parse(sender.transform.name);

            //search the product version by name
            IAPSettings.Setting setting = m_iapSettings.GetSetting(productId);

            IAPSettings.EProductType type = setting.productEnumType;
            switch (type)
            {
                case IAPSettings.EProductType.Purchase:
                    // Purchases are handed off by raising Lobby_RequestPurchase with the store
                    // product id, not the setting id.
                    Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Lobby_RequestPurchase, setting.productId);
                    break;
                case IAPSettings.EProductType.Exchange:

                    GameEventTypes.ShowTwoButtonsDialogUIData eventData = new GameEventTypes.ShowTwoButtonsDialogUIData();
                    {
                        eventData.Title = "CONFIRMATION";
                        // The wording switches to singular only at a price of 1 or less. For
                        // example, a price of 1 and an amount of 500 read "EXCHANGE  1 BILL FOR
                        // 500 COINS".
                        eventData.Body = string.Format((setting.price) > 1ul ? "DO YOU WANT TO EXCHANGE {0} BILLS FOR {1} COINS?" : "DO YOU WANT TO EXCHANGE  {0} BILL FOR {1} COINS?", setting.price, setting.amount);
                        eventData.ButtonLeft = new GameEventTypes.ShowTwoButtonsDialogUIData.ButtonData() { Text = LocalizationManager.Localize(3), OnClickedCallback = null };
                        // Only the right button carries an action, and the exchange is done only
                        // when the player confirms with it; the left button has no callback.
                        eventData.ButtonRight = new GameEventTypes.ShowTwoButtonsDialogUIData.ButtonData() { Text = LocalizationManager.Localize(16), OnClickedCallback = delegate ()
                            {
                                Services.Get<PlayerManager>().GetLocalPlayer(false).DoExchange(setting);
                            }
                        };
                    }

                    ManagerComponent<PopupManager>.Instance.LoadDialogTwoButtonBox(delegate (TwoBtnDialoguePopup p_popup)
                    {
                        p_popup.SetTitleText(eventData.Title);
                        p_popup.SetBodyText(eventData.Body);
                        p_popup.SetLeftBtnText(eventData.ButtonLeft.Text);
                        p_popup.SetRightBtnText(eventData.ButtonRight.Text);
                        p_popup.SetLeftBtnCb(eventData.ButtonLeft.OnClickedCallback);
                        p_popup.SetRightBtnCb(eventData.ButtonRight.OnClickedCallback);
                    }, false);

                    break;
            }
        }

        // ------------------------
        // event-handler/class
        // ------------------------
        EventResult SetStore(object eventData)
        {
            var type = (IAPSettings.EProductType)eventData;
            // A request for the type already shown does nothing, so repeated events do not rebuild
            // the grid. A new type clears the old tiles first, then stores the type and builds the
            // new list.
            if(m_ShopType != type)
            {
                ClearGridChilds();
                this.m_ShopType = type;
                CreateProducts(type);
            }
            return null;
        }
    }
}
