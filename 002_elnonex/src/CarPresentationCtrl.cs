/*
 * Controls the visible effects on a car model: light particles, exhaust flame particles,
 * pipe-flame trails and an externally supplied boost effect installer. Awake destroys the particle
 * systems under the light root and collects one particle system per child of the pipe-flame root,
 * finding both roots by the child names in CarStructureName. EnableEffects then switches these
 * together. The flame root shows when either its argument or the forced-boost flag is set, the
 * light root follows the argument, and the call is passed on to EnableBoostEffect. Boost particles
 * and trails respond only after SetBoostEffectInstaller has supplied an installer.
 */
using UnityEngine;
using System.Collections;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.RB;
using ELNONEX.Service;

public class CarPresentationCtrl : MonoBehaviour {

    private ParticleSystem[] m_boostParticle = null;
    public bool m_CanRotate {
        get { return m_canRotate; }
        set { m_canRotate = value; }
    }
    private GameObject m_carLights = null;
    public bool m_ForceEffect {
        get { return m_forceEffect; }
        set { m_forceEffect = value; }
    }
    private bool m_forceEffect = false;
	public bool m_GarageUIOpen {
		get { return m_garageUIOpen; }
		set { m_garageUIOpen = value; }
	}
    private bool m_garageUIOpen = false;
    private GameObject m_pipeFlameRoot = null;
    /// <summary>
    /// When true, EnableEffects keeps the pipe-flame root active even when its argument is false.
    /// </summary>
    private bool m_forceBoostEffect = false;

    public void SetForceBoostEffect(bool value) {
        m_forceBoostEffect = value;
    }

    private void Awake() {
        //Destroy Original Car Light
        m_carLights = GameObjectUtils.FindChild(gameObject, CarStructureName.LIGHT_ROOT);
        if (m_carLights != null) {
            // Only the ParticleSystem components are destroyed; the light root object itself
            // stays, and EnableEffects later toggles it.
            ParticleSystem[] lightParticles = m_carLights.GetComponentsInChildren<ParticleSystem>();
            if (lightParticles != null) {
                int i = 0;
				for (; i < lightParticles.Length; ++i) {
					Destroy (lightParticles[i]);
					lightParticles[i] = null;
				}
			}
		}

        //gather boost effect
        m_pipeFlameRoot = GameObjectUtils.FindChild(gameObject, CarStructureName.PIPE_FLAME_ROOT);
        if (m_pipeFlameRoot != null) {
            // One slot per direct child; a child with no ParticleSystem in its subtree leaves its
            // slot null, and EnableEffects skips null slots.
            m_boostParticle = new ParticleSystem[m_pipeFlameRoot.transform.childCount];
            Transform child = null;
            for (int i = 0; i < m_boostParticle.Length; ++i) {
                child = m_pipeFlameRoot.transform.GetChild(i);
                if (child != null) {
                    m_boostParticle[i] = child.GetComponentInChildren<ParticleSystem>();
                }
            }
        }
    }

    private GameEventListener _gameEventListener;
    /// <summary>
    /// Releases the event listener if one was assigned; with none it returns at once.
    /// </summary>
    private void OnDestroy() {
        if (_gameEventListener == null) {
            return;
        }
        _gameEventListener.Destroy();
        _gameEventListener = null;
    }

    private bool m_canRotate = true;
    private BoostEffectInstaller m_boostEffectInstaller = null;

    public void SetBoostEffectInstaller(BoostEffectInstaller p_installer) {
        m_boostEffectInstaller = p_installer;
        if (null != m_boostEffectInstaller) {
            // The trail starts off when the installer is assigned and is turned on only through
            // EnableBoostEffect(true).
            m_boostEffectInstaller.EnableTrail(false);
        }
    }

    private System.Collections.IEnumerator CloseSideBar() {
        yield return null;
        Services.Get<EventManager>().SendEvent(395, null, false);
    }

    public void EnableBoostEffect(bool p_enable) {
        if (null != m_boostEffectInstaller) {
            m_boostEffectInstaller.EnableInstalledBoostParticles(p_enable);
            m_boostEffectInstaller.EnableTrail(p_enable);
        }
    }

    public void EnableEffects(bool p_enable) {
        if (null != m_boostParticle && m_boostParticle.Length > 0) {
            ParticleSystem.MinMaxGradient minMax = new ParticleSystem.MinMaxGradient();
            for (int i = 0; i < m_boostParticle.Length; ++i) {
                if (null != m_boostParticle[i]) {
                    minMax = m_boostParticle[i].main.startColor;
                    minMax.color = (p_enable) ? Color.white : Color.clear;
                }
            }
        }

        if (null != m_pipeFlameRoot) {
            // Either flag keeps the root on: p_enable false with m_forceBoostEffect true still
            // leaves the flame root active.
            m_pipeFlameRoot.gameObject.SetActive(m_forceBoostEffect || p_enable);
            TrailRenderer[] rendererArray = m_pipeFlameRoot.GetComponentsInChildren<TrailRenderer>();
            if (rendererArray != null) {
                for (int i = 0; i < rendererArray.Length; i++) {
                    // Trail renderers under the flame root are switched off on every call,
                    // whatever p_enable is.
                    rendererArray[i].enabled = false;
                }
            }
        }
        // SetActive is called only when the requested state differs from the current one.
        if (null != m_carLights && p_enable != m_carLights.activeSelf) {
            m_carLights.SetActive(p_enable);
        }

        // Passed on last so the installer's particles and trail follow the same flag; without an
        // installer this does nothing.
        EnableBoostEffect(p_enable);
    }
}
