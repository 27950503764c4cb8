/*
 * Panel whose Show, Hide and Clear do the same as CommonUiBase's versions.
 */
using UnityEngine;

public class InformationWidgets : CommonUiBase
{
	public override void Show()
	{
		gameObject.SetActive (true);
	}
	
	public override void Hide()
	{
		gameObject.SetActive (false);
	}

	public override void Clear()
	{
	}
}
