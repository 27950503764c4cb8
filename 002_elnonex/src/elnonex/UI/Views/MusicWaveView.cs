/*
 * Shows a music indicator with artist and track labels, a background that stretches to fit them
 * and a row of wave images. Callers set the two texts first, then call SetMusicWaveBackgroundWidth
 * or ResetTextBG. Both methods read the labels' preferred widths, so they reflect only text
 * already assigned. Each call to SetImageMusicWaves gives every wave image a newly chosen random
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI.Views
{
    public class MusicWaveView : MonoBehaviour, IView
    {
        /* public property
        ------------------------------------------------------------------------------*/
        public const string UI_PREFAB_PATH = "converted/MusicWaveUI.prefab";

        /* private property
        ------------------------------------------------------------------------------*/
        [SerializeField]
        private GameObject m_musicWaveRoot;

        [SerializeField]
        private RectTransform m_musicWaveBackground;

        /// <summary>
        /// The two labels whose preferred widths size the background and the text backing.
        /// </summary>
        [SerializeField]
        private Text m_textMusicAuthor;
        [SerializeField]
        private Text m_textMusicName;

        /// <summary>
        /// Sprite pool that the wave images draw from; each image gets its own independent pick.
        /// </summary>
        [SerializeField]
        private Sprite[] m_spriteMusicWaves;
        [SerializeField]
        private Image[] m_imageMusicWaves;

        [SerializeField]
        private RectTransform m_textBG;

        /* public function
        ------------------------------------------------------------------------------*/
        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        public void TransitionIn(IViewDelegates.TransitionDone callback = null)
        {
            MainUiManager.Instance.ShowUI(transform);
            if (null != callback)
                callback();
        }

        public void TransitionOut(IViewDelegates.TransitionDone callback = null)
        {
            MainUiManager.Instance.HideUI(transform);
            if (null != callback)
                callback();
        }

        public void TransitionBackIn(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.ShowUI(transform);
            if (null != callback)
                callback();
        }

        public void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.HideUI(transform);
            if (null != callback)
                callback();
        }

        public void SetMusicWave(bool active)
        {
            m_musicWaveRoot.SetActive(active);
        }

        /// <summary>
        /// 텍스트에 맞춰서 말풍선 사이즈를 늘려준다.
        /// </summary>
        public void SetMusicWaveBackgroundWidth()
        {
            // The wider label plus 110 sets the width, and the height stays unchanged; labels 140
            // and 200 wide give 310.
            m_musicWaveBackground.sizeDelta = new Vector2(GetTextMusicWidth() + 110f, m_musicWaveBackground.sizeDelta.y);
        }

        /// <summary>
        /// 텍스트 제일 큰 텍스트를 뽑아낸다.
        /// </summary>
        private float GetTextMusicWidth()
        {
            float artist = m_textMusicAuthor.preferredWidth;
            float music = m_textMusicName.preferredWidth;
            
            // Returns the larger of the two preferred widths; on a tie the track width is
            // returned.
            return artist > music ? artist : music;
        }

        /// <summary>
        /// 변경된 텍스트 크기에 맞춰 텍스트 위치를 수정함
        /// </summary>
        public void ResetTextBG()
        {
            float artist = m_textMusicAuthor.preferredWidth;
            float music = m_textMusicName.preferredWidth;

            // Each label is resized to fit its text exactly before positions are derived from
            // those widths.
            m_textMusicAuthor.rectTransform.sizeDelta = new Vector2(artist, m_textMusicAuthor.rectTransform.sizeDelta.y);
            m_textMusicName.rectTransform.sizeDelta = new Vector2(music, m_textMusicName.rectTransform.sizeDelta.y);
            // The track label is placed left of the artist label by the artist width plus 10, with
            // y forced to 0. An artist width of 120 at x -30 puts the track at x -160.
            m_textMusicName.rectTransform.anchoredPosition = new Vector2(-artist + m_textMusicAuthor.rectTransform.anchoredPosition.x - 10, 0);
            // The backing spans both labels plus 70 at a fixed height of 85; widths 120 and 180
            // give 370 by 85.
            m_textBG.GetComponent<RectTransform>().sizeDelta = new Vector2(artist + music + 70, 85);
        }

        public void SetTextMusicAuthor(string name)
        {
            m_textMusicAuthor.text = name;
        }

        public void SetTextMusicName(string name)
        {
            m_textMusicName.text = name;
        }

        public void SetImageMusicWaves()
        {
            for (int i = 0; i < m_imageMusicWaves.Length; i++)
            {
                // Random.Range with int bounds excludes the upper bound, so the pick is any index
                // from 0 to Length - 1, and neighbouring images may repeat a sprite.
                m_imageMusicWaves[i].sprite = m_spriteMusicWaves[Random.Range(0, m_spriteMusicWaves.Length)];
            }
        }
    }
}
