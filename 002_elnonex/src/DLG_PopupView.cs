/*
 * Defines the setting objects and the child widgets that consume them, so each child is configured
 * by passing a setting to its Setup. Text children show the setting's text in upper case. Button
 * children also bind the setting's click callback through UIEventListener. A setting of any other
 * type leaves the child unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ELNONEX.Event;

public interface IChildSetting{}

public class ChildTextSetting : IChildSetting
{
    public string Text;
}

public class ChildButtonSetting : IChildSetting
{
    public string Text;
    public UIEventListener.VoidDelegate OnClickedCallback;
}

/// <summary>
/// GameObj is not read by either Setup shown here.
/// </summary>
public abstract class Child
{
    public GameObject GameObj;
    public abstract void Setup(IChildSetting setting);
}

public class ChildText : Child
{
    public TMPro.TextMeshProUGUI Text;

    public override void Setup(IChildSetting setting)
    {
        if (setting is ChildTextSetting)
        {
            ChildTextSetting chileTextSetting = setting as ChildTextSetting;

            Text.text = chileTextSetting.Text.ToUpper();
        }
    }
}

public class ChildButton : Child
{
    public Button Button;
    public TMPro.TextMeshProUGUI Text;

    public override void Setup(IChildSetting setting)
    {
        if (setting is ChildButtonSetting)
        {
            ChildButtonSetting childButtonSetting = setting as ChildButtonSetting;

            // Plain assignment replaces any callback set earlier on this button instead of adding
            // to it.
            UIEventListener.Get(Button.gameObject).onClick = childButtonSetting.OnClickedCallback;
            Text.text = childButtonSetting.Text.ToUpper();
        }

    }
}
