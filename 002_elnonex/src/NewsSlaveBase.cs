/*
 * Base component whose virtual Show and Hide do nothing and whose HandleNewsData returns false
 * until overridden.
 */
using UnityEngine;

public class NewsSlaveBase :MonoBehaviour
{
	public NewsSlaveBase()
	{
	}

    public virtual void Show()
    {

    }

    public virtual void Hide()
    {

    }

	public virtual bool HandleNewsData(GameEventTypes.NewsCenterRequestBase p_data)
	{
		return false;
	}
}
