/*
 * Each frame moves itself under the main UI canvas as the last child.
 */
using ELNONEX;
using UnityEngine;

public class KeepOnTop : MonoBehaviour
{
    void Update()
    {
        transform.SetParent(MainUiManager.Instance.UiCanvas);
        transform.SetAsLastSibling();
    }
}
