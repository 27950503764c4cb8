using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.Res;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Service;
using ELNONEX.RB.Data;
using ELNONEX.HTTPRequests;

public class QRCodeUI : MonoBehaviour, IPopupClosed
{
    [SerializeField] private RawImage m_qrCodeImg;
    private EventListener m_listener;
    private Texture2D m_qrTex;
    private GameObject m_qrScannerGameObj;

    private const string QRCODE_PREFAB_PATH = "Assets/Bundles/Prefabs/QRScanner.prefab";

    public bool OnPopupClosed()
    {
        if (null != m_qrScannerGameObj)
        {
            OnBackClicked(null);
        }
        else
        {
            Destroy();
        }
        return true;
    }
    public void Start()
    {
        if (m_qrCodeImg == null)
        {
            return;
        }
        string uni = Services.Get<QRCodeService>().GetQRcodeData("INVITE_FRIEND");

        Vector2 qrSize = m_qrCodeImg.rectTransform.sizeDelta;

        m_qrTex = Services.Get<QRCodeService>().CreateQRCode(uni, (int)qrSize.x, (int)qrSize.y);
        if (m_qrTex != null)
        {
            m_qrCodeImg.texture = m_qrTex;
        }

#if UNITY_ANDROID
        m_listener = new EventListener();

        m_listener.ListenForEvent(EGameEvents.CLOSE_POPUP, OnBackClicked);
        m_listener.ListenForEvent(EGameEvents.OPEN_CREATE_MATCH_POPUP, OnCreateMatchUiShowed);
#endif
    }

    public void Destroy()
    {
        if (m_listener != null)
        {
            m_listener.Destroy();
            m_listener = null;
        }

        if (m_qrTex != null)
        {
            GameObject.Destroy(m_qrTex);
            m_qrTex = null;
        }

        PopupManager.Instance.CloseCurrentPopup();
    }

    public void Close()
    {
        if (null == m_qrScannerGameObj)
        {
            Destroy();
        }
    }

    public void OnButtonScanClicked()
    {
        if (null != m_qrScannerGameObj)
        {
            return;
        }
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f);
#if UNITY_ANDROID
        //for android 6.0
        AndroidPermissionManager.Instance.RequestQRCodePremission(
                () =>
                {
                    ShowQRScanner();
                }, null
                );
#endif
    }

    private void ShowQRScanner()
    {
        Services.Get<ResourceManager>().LoadBundleAssetAsync(QRCODE_PREFAB_PATH, "ui_sharecode", OnLoadQRScanner);
    }

    private void OnLoadQRScanner(AssetbundleAssets res, string assetName, object userData)
    {
        GameObject prefabObj = res.asset as GameObject;
        if (prefabObj == null)
        {
            return;
        }
        GameObject newObj = GameObject.Instantiate(prefabObj);
        m_qrScannerGameObj = newObj;
    }

    public void OnButtonBackClicked()
    {
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f);
        Close();
    }

    private EventResult OnBackClicked(object data)
    {
        if (m_qrScannerGameObj != null)
        {
            GameObject.Destroy(m_qrScannerGameObj);
            m_qrScannerGameObj = null;
        }
        return null;
    }
    private EventResult OnCreateMatchUiShowed(object data)
    {
        Close();
        return null;
    }
}
