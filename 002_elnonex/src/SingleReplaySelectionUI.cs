using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SingleReplaySelectionUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _textMeshProUgui;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnButtonClick()
    {
	    return;
    }

    /// <summary>
    /// Sets the text shown for this replay row.
    /// </summary>
    public void SetTitle(string _name)
    {
	    _textMeshProUgui.text = _name;
    }
}
