/*
 * Overridable UI panel that shows and hides itself by activating its GameObject; Clear does
 * nothing here.
 */
using UnityEngine;

public class CommonUiBase : MonoBehaviour
{
	public virtual void Show()
	{
		// For base
		gameObject.SetActive (true);
	}
	
	public virtual void Hide()
	{
		// For base
		gameObject.SetActive (false);
	}

	public virtual void Clear()
	{
	}
}
