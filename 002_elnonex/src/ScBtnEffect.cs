/*
 * Animates the parent button in one of two modes, chosen by whether a light image is assigned.
 * Awake hooks the parent Button's press and release through UIEventListener. With a light image,
 * press fades the light's alpha to 0.6 and release fades it to 0, each over 0.1 s with iTween, and
 * ShowEffect only invokes the registered callback. Without one, ShowEffect resets the images and
 * runs three linear tweens (foreground pop, flash sweep, shine in and out), and the callback fires
 * once the shine fade-out completes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScBtnEffect : MonoBehaviour {
	[SerializeField]        private Image m_parentBtnImg;
	[SerializeField]        private Image m_parentBtnForeImg;
	[SerializeField]        private Image m_btnFlash;
	[SerializeField]        private Image m_btnShine;
	[SerializeField]        private Image m_mask;
	[SerializeField]        private Image m_btnLightImg;
	private Image m_btnForeImg;
	private Button m_parentBtn = null;

	private bool m_isShowing = false;
	/// <summary>
	/// True from ShowEffect until the shine fade-out completes; never set in light-image mode.
	/// </summary>
	public bool m_IsShowing { get { return m_isShowing; } }

	private UIEventListener.VoidDelegate m_cb = null;

    private void Awake() {
        // m_parentBtn is not serialized, so this lookup on the parent transform always runs; if no
        // Button is found, no press or release hooks are installed.
        if (null == m_parentBtn) { m_parentBtn = transform.parent.GetComponent<Button>(); }
        if (null != m_parentBtn) {
            UIEventListener.Get(m_parentBtn.gameObject).onDown = OnButtonPress;
            UIEventListener.Get(m_parentBtn.gameObject).onUp = OnButtonRelease;
        }

        if (null != m_btnLightImg) {
            // Keeps the light's RGB but zeroes its alpha, so the glow starts invisible.
            m_btnLightImg.color = new Color(m_btnLightImg.color.r, m_btnLightImg.color.g, m_btnLightImg.color.b, 0f);
        }
	}

	/// <summary>
	/// Holds a single callback, so each call replaces the previous one.
	/// </summary>
	public void RegisterCb(UIEventListener.VoidDelegate p_cb) {
		m_cb = p_cb;
	}

	private void DuplicateForeImg() {
		// The clone is created under the original's parent and then moved under this object, where
		// it stays hidden until ShowEffect activates it.
		var go = Instantiate(m_parentBtnForeImg.gameObject, m_parentBtnForeImg.transform.parent);
		if (null != go) {
			m_btnForeImg = go.GetComponent<Image>();
			m_btnForeImg.transform.SetParent(transform);
			m_btnForeImg.gameObject.SetActive(false);
		} else {
			RiDebug.LogError("Unable to duplicate the button foreground image");
		}
	}

	public void ShowEffect() {
        if (null == m_btnLightImg) {
            Reset();
            m_btnFlash.gameObject.SetActive(true);
            if (null != m_btnShine) { m_btnShine.gameObject.SetActive(true); }
            m_mask.gameObject.SetActive(true);
            if (null != m_btnForeImg) { m_btnForeImg.gameObject.SetActive(true); }

            m_isShowing = true;

            ForeImgEffect();
            FlashEffect();
            ShineEffect();
        }
        else {
            if (m_cb != null) m_cb();
        }
        
	}

	private void Reset() {
		if (null != m_parentBtnForeImg) {
			// The foreground copy is made lazily on the first reset and reused after that; its
			// scale, rotation and color are copied from the original each time, so later changes
			// to the original carry over.
			if (null == m_btnForeImg) { DuplicateForeImg(); }
			if (null != m_btnForeImg) {
				m_btnForeImg.transform.localScale = m_parentBtnForeImg.transform.localScale;
				m_btnForeImg.transform.localRotation = m_parentBtnForeImg.transform.localRotation;
				m_btnForeImg.color = m_parentBtnForeImg.color;
			}
		}
		// Places the flash just off the mask's left edge at x = -(maskWidth/2 + flashWidth/2);
		// with a 200-wide mask and a 40-wide flash this gives -120, and FlashEffect sweeps it to
		// +120.
		m_btnFlash.transform.localPosition = new Vector3(-m_mask.rectTransform.rect.width / 2f - m_btnFlash.rectTransform.rect.width / 2f, m_btnFlash.transform.localPosition.y, m_btnFlash.transform.localPosition.z);
		if (null != m_btnShine) { m_btnShine.color = new Color(1f, 1f, 1f, 0f); }
		// Sets the mask's alpha to 1/255, almost invisible but not zero.
		m_mask.color = new Color(1f, 1f, 1f, 1f / 255f);
	}

	private void ForeImgEffect() {
		if (null != m_btnForeImg) {
			// Runs from 0 to 1 over 0.3 × 1.5 = 0.45 s. Each step sets alpha to 1 - p and scale to
			// 2p, so the copy grows to double size while fading out; on completion the scale
			// returns to one and the alpha stays 0.
			var tween = new ELNONEX.Utils.RiLinearTweener(0f, 1f, 0.3f * m_effectTimeScaler, 0f, delegate (float p_val) {
				m_btnForeImg.color = new Color(m_btnForeImg.color.r, m_btnForeImg.color.g, m_btnForeImg.color.b, 1f - p_val);
				m_btnForeImg.transform.localScale = new Vector3(p_val * 2f, p_val * 2f, p_val * 2f);
			}, 0.03f, delegate () {
				m_btnForeImg.transform.localScale = Vector3.one;
			});
		}
	}

	private void FlashEffect() {
		float from = -m_mask.rectTransform.rect.width / 2f - m_btnFlash.rectTransform.rect.width / 2f;
		float to = m_mask.rectTransform.rect.width / 2f + m_btnFlash.rectTransform.rect.width / 2f;
		var tween = new ELNONEX.Utils.RiLinearTweener(from, to, 0.3f * m_effectTimeScaler, 0f, delegate (float p_val) {
			m_btnFlash.transform.localPosition = new Vector3(p_val, m_btnFlash.transform.localPosition.y, m_btnFlash.transform.localPosition.z);
		}, 0.03f);
	}

	private void ShineEffect() {
		var tween = new ELNONEX.Utils.RiLinearTweener(0f, 1f, 0.25f * m_effectTimeScaler, 0f, delegate (float p_val) {
			if(null != m_btnShine) { 
				m_btnShine.color = new Color(m_btnShine.color.r, m_btnShine.color.g, m_btnShine.color.b, p_val);
			}
		}, 0.03f);

		// The fade-out takes 0.25 × scaler as its fourth argument, the same value as the fade-in
		// duration. Its completion handler clears m_isShowing and invokes the callback.
		var tween2 = new ELNONEX.Utils.RiLinearTweener(1f, 0f, 0.15f * m_effectTimeScaler, 0.25f * m_effectTimeScaler, delegate (float p_val) {
			if (null != m_btnShine) {
				m_btnShine.color = new Color(m_btnShine.color.r, m_btnShine.color.g, m_btnShine.color.b, p_val);
			}
		}, 0.03f, delegate () {
			m_isShowing = false;
			if (m_cb != null) m_cb();
		});
	}

	private void OnButtonPress() {
        if (null != m_btnLightImg) {
            m_btnLightImg.gameObject.SetActive(true);
            float fromValue = m_btnLightImg.color.a;
            // Stops the running light tween by name and starts from the current alpha, so a
            // release during a press fade reverses smoothly instead of jumping.
            iTween.StopByName(this.gameObject, "BtnLightTweener");
            Hashtable hash = new Hashtable();
            hash.Add("from", fromValue);
            hash.Add("to", 0.6f);
            hash.Add("time", 0.1f);
            // iTween calls the update handler by method name, so OnLightEffectUpdate has to stay
            // public and take a float.
            hash.Add("onupdate", "OnLightEffectUpdate");
            hash.Add("ignoretimescale", true);
            hash.Add("name", "BtnLightTweener");
            hash.Add("easetype", iTween.EaseType.linear);
            iTween.ValueTo(this.gameObject, hash);
        }
	}

    public void OnLightEffectUpdate(float p_val) {
        if (null != m_btnLightImg) {
            m_btnLightImg.color = new Color(m_btnLightImg.color.r, m_btnLightImg.color.g, m_btnLightImg.color.b, p_val);
        }
    }

	private void OnButtonRelease() {
        if (null != m_btnLightImg) {
            float fromValue = m_btnLightImg.color.a;
            iTween.StopByName(this.gameObject, "BtnLightTweener");
            Hashtable hash = new Hashtable();
            hash.Add("from", fromValue);
            hash.Add("to", 0f);
            hash.Add("time", 0.1f);
            hash.Add("onupdate", "OnLightEffectUpdate");
            hash.Add("ignoretimescale", true);
            hash.Add("name", "BtnLightTweener");
            hash.Add("easetype", iTween.EaseType.linear);
            iTween.ValueTo(this.gameObject, hash);
        }
	}

    void OnDestroy()
    {
        // Stops the named light tween so it does not keep running after this object is destroyed.
        iTween.StopByName(this.gameObject, "BtnLightTweener");
    }

    /// <summary>
    /// Multiplies every effect duration: at 1.5, 0.3 s becomes 0.45 s and 0.25 s becomes 0.375 s.
    /// </summary>
    private float m_effectTimeScaler = 1.5f;
}
