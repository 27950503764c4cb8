/*
 * Drives the end-of-match streak result screen: a controller calls the Set and Get methods to fill
 * the title, the scores, the win and lose icons and the stats rows, and to pick which action
 * buttons are shown. The IView transition methods show or hide the view through MainUiManager.
 * TransitionIn also marks the view as shown. After 0.2 seconds it points the car camera at the
 * preview RawImage's RenderTexture and loads an arena-specific sprite into every background image.
 * TransitionOut, which Preload also runs, clears that flag and detaches the camera, so a pending
 * delayed setup that fires later does nothing.
 */
using UnityEngine;
using ELNONEX.UI.Views;
using ELNONEX;
using ELNONEX.Utils;
using UnityEngine.UI;
using ELNONEX.Service;
using UnityEngine.SocialPlatforms.Impl;
using ELNONEX.Event;

public class QuickPlayStreakView : MonoBehaviour, IView {

	/// <summary>
	/// Running TransitionOut here means the view ends up hidden, with the camera detached, before
	/// the callback reports back.
	/// </summary>
	public void Preload(IViewDelegates.OnPreloaded callback = null) {
		TransitionOut(null);
		if (callback != null) callback ();
	}

	/// <summary>
	/// This only hides the transform; unlike TransitionOut, it leaves m_isShown and the camera's
	/// target texture as they are.
	/// </summary>
	public void Close() {
		MainUiManager.Instance.HideUI(this.transform);
	}

	public void Destroy() {
		GameObject.Destroy(this.gameObject);
	}

	public void TransitionIn(IViewDelegates.TransitionDone callback = null) {
		MainUiManager.Instance.ShowMainBg(true);
		MainUiManager.Instance.ShowUI(this.transform);

		// prevent RenderTexture.NULL
		m_isShown = true;
		// The flag must be set before scheduling, because InitRenderTexture checks it when the 0.2
		// second timer fires; if TransitionOut runs first, the setup is skipped.
		Services.Get<TimerManager> ().Schedule (0.2f, InitRenderTexture);

		// The recap section starts hidden on every entry; HideShareButton hides the same object.
		m_recapGameObject.SetActive (false);

		if (callback != null) callback();
	}

	public void TransitionOut(IViewDelegates.TransitionDone callback = null) {
		MainUiManager.Instance.HideUI(this.transform);

		m_isShown = false;
		// Detaching the camera stops it rendering into the preview texture once the view is
		// hidden.
		RemoveRenderTexture ();

		if (callback != null) callback();
	}

	/// <summary>
	/// The back transitions only show or hide; they touch neither the main background nor the
	/// render texture setup.
	/// </summary>
	public void TransitionBackIn(IViewDelegates.TransitionDone callback) {
		MainUiManager.Instance.ShowUI(this.transform);
		if (callback != null) callback();
	}

	public void TransitionBackOut(IViewDelegates.TransitionDone callback) {
		MainUiManager.Instance.HideUI(this.transform);
		if (callback != null) callback();
	}

    // ----------------------------------------------------------------------

    #region Singleplayer Streak API

    public void SetTitleText(string text)
    {
        m_titleText.text = text;
    }

    public void SetRedScoreText(string text)
    {
        m_redScoreText.text = text;
    }

    public void SetBlueScoreText(string text)
    {
        m_blueScoreText.text = text;
    }

    public void SetBlueWin(bool isWin)
    {
        // Each pair shows exactly one icon, and the sides mirror each other: isWin true shows blue
        // win and red lose, while false shows blue lose and red win.
        m_blueWinIcon.SetActive(isWin);
        m_blueLoseIcon.SetActive(!isWin);
        m_redWinIcon.SetActive(!isWin);
        m_redLoseIcon.SetActive(isWin);
    }

    public void SetStatsContentsActive(bool active)
    {
        m_statsContents.SetActive(active);
    }

    public Transform GetRedStatsRoot()
    {
        return m_redStatsRoot;
    }

    public Transform GetBlueStatsRoot()
    {
        return m_blueStatsRoot;
    }

    public StreakStatsView CreateStreakStatsView()
    {
        // The copy is created with no parent, so the caller is left to place it; the component is
        // read from the copy, not from the template.
        GameObject instance = GameObject.Instantiate(m_streakStatsViewTemplate.gameObject);
        return instance.GetComponent<StreakStatsView>();
    }

    public void SetShareButtonActive(bool active) 
    {
        // Only the Button component is toggled, so the object stays in place while its clicks are
        // switched off or on.
        m_shareButton.enabled = active;
    }

    public void SetHighlightButtonActive(bool active)
    {
        // Single player always hides the highlights button whatever active says; other modes
        // follow active.
        bool isSingle = Services.Get<NetworkDataManager>().IsSinglePlayer();
        bool currentActive = !isSingle && active;
        m_highLightsButton.SetActive(currentActive);
    }

    public bool GetCollectCoinButtonActive()
    {
        // activeInHierarchy is false whenever a parent is inactive, so this reports false while
        // the whole view is hidden, even if the button itself was set active.
        return m_collectCoinButton.activeInHierarchy;
    }

    public void SetCollectCoinButtonActive(bool active)
    {
        m_collectCoinButton.SetActive(active);
    }

    public void SetCompleteStreakButtonActive(bool active)
    {
        m_completeStreakButton.SetActive(active);
        // Showing this button also hides the highlights button; hiding it does not bring
        // highlights back.
        if (active)
        {
            SetHighlightButtonActive(false);
        }
    }

    public void SetCompleteStreakText(string text, string amount)
    {
        // Example: text "Complete" and amount "500" give "Complete <quad name=Currency_Silvers />
        // 500", with the quad tag between the label and the amount.
        m_completeStreakText.text = string.Format("{0} {1} {2}", text, "<quad name=" + "Currency_Silvers" + " />", amount);
    }

	public bool GetEndStreakButtonActive()
	{
		// Like GetCollectCoinButtonActive, this reads activeInHierarchy, so a hidden parent makes
		// it false.
		return m_endStreakButton.activeInHierarchy;
	}
	
	public void SetEndStreakButtonActive(bool active)
    {
        m_endStreakButton.SetActive(active);
    }

    public void SetEndStreakText(string text)
    {
        m_endStreakText.text = text;
    }

    public void SetExtendStreakButtonActive(bool active)
    {
        m_extendStreakButton.SetActive(active);
    }

    public void SetTryAgainButtonActive(bool active)
    {
        m_tryAgainButton.SetActive(active);
    }

    public void SetTryAgainText(string text)
    {
        m_tryAgainText.text = text;
    }

    public void SetSaveStreakButtonActive(bool active)
    {
        m_saveStreakButton.SetActive(active);
    }

    public void SetSaveStreakText(string text)
    {
        m_saveStreakText.text = text;
    }

    public bool GetCollectBonusButtonActive()
    {
        return m_collectBonusButton.activeInHierarchy;
    }

    public void SetCollectBonusButtonActive(bool active)
    {
        m_collectBonusButton.SetActive(active);
        // As with the complete-streak button, showing this one forces highlights off.
        if (active)
        {
            SetHighlightButtonActive(false);
        }
    }

    public void SetNormalContinueButtonActive(bool active)
    {
        m_normalContinueButton.SetActive(active);
    }

    public void SetNormalQuitButtonActive(bool active)
    {
        m_normalQuitButton.SetActive(active);
    }

    [Header("Record Mode")]
    [SerializeField]
    private Text m_shareRewardText;
    [SerializeField]
    private GameObject m_recapGameObject;
    [SerializeField]
    private UnityEngine.UI.Image[] m_backgroundImages;
    [SerializeField]
    private UnityEngine.UI.RawImage m_previewRawImage;
    /// <summary>
    /// Looked up from MainGameDataManager in InitRenderTexture and then reused; it stays null until
    /// that first delayed setup runs, which is why RemoveRenderTexture checks it.
    /// </summary>
    private Camera m_recordCamera;
    /// <summary>
    /// True between TransitionIn and TransitionOut; the delayed InitRenderTexture reads it.
    /// </summary>
    private bool m_isShown;

    /// <summary>
    /// Timer callback scheduled by TransitionIn; the Timer argument is not read.
    /// </summary>
    private void InitRenderTexture(Timer p_timer)
    {
        if (!m_isShown)
        {
            return;
        }
        if (null == m_recordCamera)
        {
            m_recordCamera = Services.Get<MainGameDataManager>().CarCamera.MainCamera;
        }
        // The RawImage's texture has to be a RenderTexture, or this cast throws.
        m_recordCamera.targetTexture = (RenderTexture)m_previewRawImage.texture;
        // D2 pads the index to two digits, so arena index 3 gives the sprite name "03_power".
        string arenaImageIndex = Services.Get<MainGameDataManager>().m_MatchSetting.arenaImageIndex.ToString("D2");
        string spriteName = string.Format("{0}_power", arenaImageIndex);
        string atlasName = "GameResultBackgroundAtlas";
        string groupName = "ui_gameresult";
        // The sprite arrives through the SetBackgroundIamge callback rather than as a return
        // value.
        Services.Get<ResourceManager>().LoadSprite(spriteName, atlasName, SetBackgroundIamge, groupName);
    }

    private void SetBackgroundIamge(Sprite sprite)
    {
        // Every background image gets the same sprite and is enabled, so the images show once the
        // sprite has loaded.
        for (int i = 0; i < m_backgroundImages.Length; ++i)
        {
            m_backgroundImages[i].sprite = sprite;
            m_backgroundImages[i].enabled = true;
        }
    }

    private void RemoveRenderTexture()
    {
        if (null == m_recordCamera)
        {
            return;
        }
        m_recordCamera.targetTexture = null;
    }

   
    public void SetShareReward(int amount)
    {
		m_shareRewardText.text = LocalizationManager.Localize("UI_RECORD_GAME_SHARE_REWARD");
	}

    public void HideShareButton()
    {
        m_recapGameObject.SetActive(false);
    }

    // ----------------------------------------------------------------------


    #endregion

    #region Properties

    [SerializeField]
    private Text m_titleText;

    [SerializeField]
    private Text m_redScoreText;

    [SerializeField]
    private Text m_blueScoreText;

    [SerializeField]
    private GameObject m_blueWinIcon;

    [SerializeField]
    private GameObject m_blueLoseIcon;

    [SerializeField]
    private GameObject m_redWinIcon;

    [SerializeField]
    private GameObject m_redLoseIcon;

    [SerializeField]
    private GameObject m_statsContents;

    [SerializeField]
    private Transform m_redStatsRoot;

    [SerializeField]
    private Transform m_blueStatsRoot;

    /// <summary>
    /// Prototype that CreateStreakStatsView clones.
    /// </summary>
    [SerializeField]
    private StreakStatsView m_streakStatsViewTemplate;

    [Header("Buttons")]
    [SerializeField]
    private GameObject m_collectCoinButton;

    [SerializeField]
    private GameObject m_endStreakButton;

    [SerializeField]
    private Text m_endStreakText;

    [SerializeField]
    private GameObject m_extendStreakButton;

    [SerializeField]
    private GameObject m_tryAgainButton;

    [SerializeField]
    private Text m_tryAgainText;

    [SerializeField]
    private GameObject m_saveStreakButton;

    [SerializeField]
    private InlieText m_saveStreakText;

    [SerializeField]
    private GameObject m_collectBonusButton;

    [SerializeField]
    private Button m_shareButton;

    [SerializeField]
    private GameObject m_normalContinueButton;

    [SerializeField]
    private GameObject m_normalQuitButton;

    [SerializeField]
    private GameObject m_completeStreakButton;

    /// <summary>
    /// Set through SetHighlightButtonActive, and also forced off when the complete-streak or
    /// collect-bonus button is shown.
    /// </summary>
    [SerializeField]
    private GameObject m_highLightsButton;


    [SerializeField]
    private InlieText m_completeStreakText;

    #endregion
}
