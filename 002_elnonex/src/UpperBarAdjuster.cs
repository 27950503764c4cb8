/*
 * Splits this RectTransform's width among a row of bars in proportion to _sizes, with _space
 * between neighbours, and places them left to right at height yOffset. Hiding an element
 * deactivates it and hands its share to the next enabled bar; the optional logo takes the first
 * bar's size and position. Layout runs on Start and after each real enable or disable.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UpperBarAdjuster : MonoBehaviour 
{
    [SerializeField]
    private RectTransform[] _upperBars;

    [SerializeField]
    private RectTransform _upperBarsLogo;
    
    [SerializeField]
    private float[] _sizes;
    
    [SerializeField]
    private float _space;

    [SerializeField]
    private float yOffset;

    private RectTransform _rectTransform;
    private HashSet<int> m_disabledElements = new HashSet<int>();

    void Start()
    {
        UpdateUpperBar();
    }

    public void EnableElement(int elementId, bool active = true)
    {
        if (elementId < 0 || elementId >= _upperBars.Length)
        {
            return;
        }
        // Only a real change of state toggles the object and lays the row out again; repeating a
        // call with the current state does nothing.
        bool bOldState = m_disabledElements.Contains(elementId);
        bool bChanged = false;
        if (active && bOldState == true)
        {
            m_disabledElements.Remove(elementId);
            _upperBars[elementId].gameObject.SetActive(true);
            bChanged = true;
        }
        else if (!active && bOldState == false)
        {
            m_disabledElements.Add(elementId);
            _upperBars[elementId].gameObject.SetActive(false);
            bChanged = true;
        }
        if (bChanged)
        {
            UpdateUpperBar();
        }
    }
    private void UpdateUpperBar()
    {
        // Layout needs one size per bar; with missing or mismatched arrays the bars stay where
        // they are.
        if (_upperBars == null || _sizes == null || _upperBars.Length != _sizes.Length)
        {
            return;
        }

        _rectTransform = GetComponent<RectTransform>();

        float width = _rectTransform.rect.width;
        
        // The gaps are counted for every bar, hidden ones included.
        width -= _space * (_upperBars.Length - 1);
        
        float parts = 0;
        for (int i = 0; i < _sizes.Length; ++i)
        {
            parts += _sizes[i];
        }

        // Example: width 400, three bars, _space 10, sizes 1, 1, 2: 380 remains, coef is 95,
        // widths become 95, 95 and 190.
        float coef = width / parts;

        float pos = 0f;
        float fDisabledSize = 0f;
        for (int i = 0; i < _upperBars.Length; ++i)
        {
            if (m_disabledElements.Contains(i))
            {
                // A hidden bar's parts carry over to the next enabled bar, e.g. hiding bar 1 of
                // sizes 1, 1, 2 gives bar 2 three parts (285 wide in the example above); the parts
                // of a hidden last bar go to no bar.
                fDisabledSize += _sizes[i];
                continue;
            }
            // The logo is only placed when bar 0 itself is enabled.
            if (i == 0 && _upperBarsLogo != null)
            {
                _upperBarsLogo.sizeDelta = new Vector2(coef * (_sizes[i] + fDisabledSize), _upperBars[i].sizeDelta.y);
                _upperBarsLogo.anchoredPosition = new Vector2(pos, yOffset);
            }
            _upperBars[i].sizeDelta = new Vector2(coef * (_sizes[i] + fDisabledSize), _upperBars[i].sizeDelta.y);
            _upperBars[i].anchoredPosition = new Vector2(pos, yOffset);
            pos += coef * (_sizes[i] + fDisabledSize) + _space;
            fDisabledSize = 0f;
        }
    }

    public RectTransform GetUpperBar(int number)
    {
        if (number < 0 || number >= _upperBars.Length)
        {
            return null;
        }
     
        return _upperBars[number];
    }
}
