/*
 * Runs a tabbed screen in which each button shows its matching page, colours its label and hides
 * the other pages. Awake validates the three serialized arrays, calls the virtual Initialize hook,
 * wires the buttons, caches the child images and label texts, and then selects _initialIndex.
 * Buttons, pages and names are matched by array index. Subclasses can set _onToggleClickCallback
 * to be told which index was chosen.
 */
using ELNONEX.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class ToggleScreenBase : MonoBehaviour
{

    /// <summary>
    /// Index of the tab that Awake selects, used in all three arrays.
    /// </summary>
    [SerializeField] int _initialIndex;
    [SerializeField] TextMeshProUGUI _titleText;
    [SerializeField] string[] _toggleNames;
    [SerializeField] Button[] _toggles;
    [SerializeField] protected GameObject[] _pages;

    private Image[] _toggleOns;
    private Image[] _toggleOffs;
    private TextMeshProUGUI[] _texts;

    protected Action<int> _onToggleClickCallback;

    /// <summary>
    /// Converts 0–255 channel values to Unity's 0–1 range. For example, 215/255f is about 0.84.
    /// </summary>
    private Color ClickedColor = new Color(255 / 255f, 215 / 255f, 65 / 255f, 1f);

    private void Awake()
    {
        if (false == Checking())
        {
            // When a check fails, no buttons are wired and no page is selected.
            return;
        }

        // Initialize runs before the initial OnToggleClicked call, so a callback set here also
        // receives the startup selection.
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
        // All three arrays share the same indexes, so their lengths must be equal.
        if (_toggles.Length != _pages.Length || _toggles.Length != _toggleNames.Length)
        {
            RiDebug.LogError("Toggles length isn't the same as Pages length.");
            return false;
        }

        for (int i = 0; i < _toggles.Length; i++)
        {
            if (_toggles[i] == null)
            {
                RiDebug.LogError(string.Format("Toggle {0} is null.", i));
                return false;
            }
        }

        for (int i = 0; i < _pages.Length; i++)
        {
            if (_pages[i] == null)
            {
                RiDebug.LogError(string.Format("Page {0} is null.", i));
                return false;
            }
        }

        for (int i = 0; i < _toggleNames.Length; i++)
        {
            if (_toggleNames[i] == null)
            {
                RiDebug.LogError(string.Format("ToggleNames {0} is null.", i));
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
        for (int i = 0; i < _toggles.Length; i++)
        {
            // Copies the loop variable so each listener captures its own index instead of the
            // final loop value.
            int index = i;
            _toggles[i].onClick.AddListener(() => OnToggleClicked(index));
        }
    }

    private void SetupToggleImage()
    {
        _toggleOns = new Image[_toggles.Length];
        _toggleOffs = new Image[_toggles.Length];

        for (int i = 0; i < _toggles.Length; i++)
        {
            if (_toggles[i] == null) continue;

            var toggleObject = _toggles[i].gameObject;
            if (toggleObject == null) continue;

            // A missing "OnImg" or "OffImg" child leaves a null entry, and OnToggleClicked skips
            // null entries.
            var onObject = toggleObject.FindChild("OnImg");
            var offObject = toggleObject.FindChild("OffImg");

            if (onObject != null)
            {
                _toggleOns[i] = onObject.GetComponent<Image>();
            }

            if (offObject != null)
            {
                _toggleOffs[i] = offObject.GetComponent<Image>();
            }
        }
    }

    private void SetupToggleText()
    {
        _texts = new TextMeshProUGUI[_toggles.Length];

        for (int i = 0; i < _toggles.Length; i++)
        {
            _texts[i] = _toggles[i].GetComponentInChildren<TextMeshProUGUI>();
            // Each label gets the name at the same index.
            _texts[i].text = _toggleNames[i];
        }
    }

    protected void OnToggleClicked(int clickIndex)
    {
        bool on;

        for (int i = 0; i < _toggles.Length; i++)
        {
            // The selected tab hides its off image and uses ClickedColor. Every other tab shows
            // its off image with a white label.
            on = i == clickIndex;

            var offImage = _toggleOffs[i];
            if (offImage != null)
            {
                offImage.enabled = !on;
            }

            _texts[i].color = on ? ClickedColor : Color.white;
            // Hides every page and then shows only the clicked one, so exactly one page stays
            // active.
            _pages[i].SetActive(false);
        }

        _pages[clickIndex].SetActive(true);

        if (null != _titleText)
        {
            _titleText.text = _toggleNames[clickIndex];
        }

        // The callback runs after the page and title have switched.
        if (_onToggleClickCallback != null)
        {
            _onToggleClickCallback(clickIndex);
        }
    }
}
