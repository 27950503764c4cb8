/*
 * Runs a tab group in which each button shows one page and hides the others. On Awake it checks
 * that the button, page and name arrays are non-empty, equal in length and free of null entries.
 * If any check fails it logs an error and stops, leaving the buttons unwired. Otherwise it lets a
 * subclass run Initialize, wires each button to its index, caches each button's images and label,
 * and selects _initialIndex. Subclasses can set _onToggleClickCallback to learn the chosen index
 * after each switch.
 */
using System;
using ELNONEX.UI;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    /// <summary>
    /// Toggle button group
    /// </summary> 
    public class ToggleScreenBase : MonoBehaviourUi
    {
        /// <summary>
        /// Must be a valid index into _pages, because it is passed straight to OnToggleClicked
        /// without a range check.
        /// </summary>
        [SerializeField] private int                     _initialIndex = 0;
        [SerializeField] private TextMeshProUGUI         _titleText    = null;
        [SerializeField] private string[]                _toggleNames  = null;
        [SerializeField] protected Button[]              _toggles      = null;
        [SerializeField] protected GameObject[]          _pages        = null;
        
        private Image[]              _toggleOns  = null;
        private Image[]              _toggleOffs = null;
        private TextMeshProUGUI[]    _texts      = null;
        /// <summary>
        /// Set by subclasses, for example in Initialize, and invoked last in OnToggleClicked, after
        /// the pages and title are updated.
        /// </summary>
        protected Action<int>        _onToggleClickCallback = null;
        
        // Toggle button click color
        Color  ClickedColor = new Color(0.22352941f, 0.20392157f, 0.25490198f, 1f);

        private void Awake()
        {
            if (!Checking())
                return;

            // Initialize runs before the listeners are added and before the first selection, so a
            // callback assigned there is also invoked for _initialIndex.
            Initialize();
            SetupToggles();
            OnToggleClicked(_initialIndex);
        }

        private bool Checking()
        {
            if (_toggles == null || _pages == null || _toggleNames == null)
            {
                RiDebug.LogError("Toggles or Pages or ToggleNames is null.");
                return false;
            }

            if (_toggles.Length == 0 || _pages.Length == 0 || _toggleNames.Length == 0)
            {
                RiDebug.LogError("Toggles or Pages or ToggleNames is empty.");
                return false;
            }

            if (_toggles.Length != _pages.Length ||
                _toggles.Length != _toggleNames.Length)
            {
                RiDebug.LogError("Toggles length isn't the same as Pages length.");
                return false;
            }

            for (var i = 0; i < _toggles.Length; i++)
            {
                if (_toggles[i] == null)
                {
                    RiDebug.LogError($"Toggle {i} is null.");
                    return false;
                }
            }

            for (var i = 0; i < _pages.Length; i++)
            {
                if (_pages[i] == null)
                {
                    RiDebug.LogError($"Page {i} is null.");
                    return false;
                }
            }

            for (var i = 0; i < _toggleNames.Length; i++)
            {
                if (_toggleNames[i] == null)
                {
                    RiDebug.LogError($"ToggleNames {i} is null.");
                    return false;
                }
            }

            return true;
        }

        protected virtual void Initialize()
        {
        }

        private void SetupToggles()
        {
            SetupButtonClicked();
            SetupToggleImage();
            SetupToggleText();
        }

        private void SetupButtonClicked()
        {
            for (var i = 0; i < _toggles.Length; i++)
            {
                // Copied on each iteration so that each lambda captures its own index rather than
                // the shared loop variable.
                var index = i;
                _toggles[i].onClick.AddListener(() => OnToggleClicked(index));
            }
        }

        private void SetupToggleImage()
        {
            _toggleOns = new Image[_toggles.Length];
            _toggleOffs = new Image[_toggles.Length];

            for (var i = 0; i < _toggles.Length; i++)
            {
                if (_toggles[i] == null) continue;
                var go = _toggles[i].gameObject;
                if (go == null)
                    continue;

                // A null result leaves the slot empty, and OnToggleClicked skips empty OffImg
                // slots.
                var onImg = go.FindChild("OnImg");
                var offImg = go.FindChild("OffImg");

                if (onImg != null) _toggleOns[i] = onImg.GetComponent<Image>();
                if (offImg != null) _toggleOffs[i] = offImg.GetComponent<Image>();
            }
        }
        private void SetupToggleText()
        {
            _texts = new TextMeshProUGUI[_toggles.Length];
            
            for (var i = 0; i < _toggles.Length; i++)
            {
                // Each button needs a TextMeshProUGUI child, because its label and color are set
                // without a null check.
                _texts[i] = _toggles[i].GetComponentInChildren<TextMeshProUGUI>();
                _texts[i].text = _toggleNames[i];
            }
        }

        protected void OnToggleClicked(int clickIndex)
        {
            var isOn = false;

            for (var i = 0; i < _toggles.Length; i++)
            {
                // Only the clicked index counts as on: its OffImg is hidden and its label takes
                // ClickedColor, while the others turn white.
                isOn = i == clickIndex;

                var offImage = _toggleOffs[i];
                if (offImage != null)
                    offImage.enabled = !isOn;

                _texts[i].color = isOn ? ClickedColor : Color.white;
                // Every page is deactivated here and only the clicked one is reactivated below, so
                // exactly one page stays active.
                _pages[i].SetActive(false);
            }

            _pages[clickIndex].SetActive(true);

            // When a title text is assigned, it shows the selected tab's name.
            if (null != _titleText)
            {
                _titleText.text = _toggleNames[clickIndex];
            }

            _onToggleClickCallback?.Invoke(clickIndex);
        }
    }
}
