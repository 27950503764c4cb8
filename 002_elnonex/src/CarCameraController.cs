/*
 * Drives the car camera's post effects and a full-screen UI flash. Awake caches the Camera and the
 * motion blur and grayscale components, and switches both effects off. Unless the quality service
 * reports High, it then destroys both components, and every later effect call finds a null field
 * and does nothing. TweenSwitchFov runs an iTween value tween that feeds TweenFieldOfView on each
 * update, and StopTween cancels that tween by the shared name "switchFov".
 */
using UnityEngine;
using System.Collections;
using ELNONEX.ImageEffect;
using ELNONEX.Service;
using UnityEngine.UI;
using ELNONEX.Utils;

public class CarCameraController : MonoBehaviour {

    [SerializeField]
    private Image m_fullScreenFlash;

    /// <summary>
    /// Null after Awake on any quality other than High, so each public effect method checks it
    /// before use.
    /// </summary>
    private MotionBlurImageEffect m_motionBlueImageEffect = null;
    private GrayscaleImageEffect m_grayScaleImageEffect = null;
    
	private Camera _camera;
    private Color m_fullScreenColor = Color.white;

    private void Awake() {
        _camera = gameObject.GetComponent<Camera>();
        m_motionBlueImageEffect = GetComponent<MotionBlurImageEffect>();
        m_motionBlueImageEffect.enabled = false;
        m_grayScaleImageEffect = GetComponent<GrayscaleImageEffect>();
        m_grayScaleImageEffect.enabled = false;
        // Runs after both effects are disabled, so on High quality they stay attached but off
        // until EnableMotionBlur or EnableGrayScale turns them on.
        DisableEffectByQuality();
	}

	private void DisableEffectByQuality () {
		QualityService.QualityType qualityType = Services.Get<QualityService> ().GameQualityType;
		if (qualityType != QualityService.QualityType.High) {
			if (null != m_motionBlueImageEffect) {
                Destroy(m_motionBlueImageEffect);
				m_motionBlueImageEffect = null;
			}
			if (null != m_grayScaleImageEffect) {
				Destroy (m_grayScaleImageEffect);
				m_grayScaleImageEffect = null;
			}
		}
	}

	public void StopTween () {
		// The name must match the "name" entry set in TweenSwitchFov, or the running tween is not
		// found.
		iTween.StopByName (gameObject, "switchFov");
	}

    public void TweenSwitchFov(float _from, float _to) {
        Hashtable hash = new Hashtable();
        hash.Add("name", "switchFov");
        hash.Add("from", _from);
        hash.Add("to", _to);
        // Eases from _from to _to over 0.3 seconds, so a switch from 60 to 75 reaches 75 after 0.3
        // seconds along an ease-out sine curve.
        hash.Add("time", 0.3f);
        // iTween calls this method by its name on the onupdatetarget object with each interpolated
        // value, so renaming TweenFieldOfView stops the tween from reaching the camera.
        hash.Add("onupdate", "TweenFieldOfView");
        hash.Add("onupdatetarget", gameObject);
        hash.Add("easetype", iTween.EaseType.easeOutSine);
        iTween.ValueTo(gameObject, hash);
    }

    public void TweenFieldOfView(float newFieldOfView) {
        _camera.fieldOfView = newFieldOfView;
    }

    public void SetMotionBlurSampleDist(float samepleDist) {
        if (null != m_motionBlueImageEffect) {
            m_motionBlueImageEffect.SetSampleDistance(samepleDist);
        }
    }

    public void SetMotionBlurStrength(float strength) {
        if (null != m_motionBlueImageEffect) {
            m_motionBlueImageEffect.SetStrength(strength);
        }
    }

    public void EnableMotionBlur(bool p_enable) {
        if (null != m_motionBlueImageEffect) {
            m_motionBlueImageEffect.enabled = p_enable;
        }
    }

    public void EnableFullScreenFlash(bool p_enable) {
        if (null != m_fullScreenFlash) {
            m_fullScreenFlash.enabled = p_enable;
        }
    }

    public void SetFullScreenFlash(float p_value) {
        if (null != m_fullScreenFlash) {
            // Only alpha changes and RGB stays white, so 0.5 gives a half-transparent white
            // overlay; the whole Color struct is assigned back so the Image picks up the change.
            m_fullScreenColor.a = p_value;
            m_fullScreenFlash.color = m_fullScreenColor;
        }
    }

    public void EnableGrayScale(bool p_enable) {
        if (null != m_grayScaleImageEffect) {
            m_grayScaleImageEffect.enabled = p_enable;
        }
    }

    public void SetGrayScale(float p_value) {
        if (null != m_grayScaleImageEffect) {
            m_grayScaleImageEffect.SetGrayScale (p_value);
        }
    }
}
