/*
 * Builds a debug editor by reflecting over the public fields of the DebugData held by
 * DebugDataManager. Float fields are bound to an InputField named after the field plus "Value".
 * Bool fields are bound to a child named after the field, whose "<name>Check" child shows the
 * state; fields of other types are ignored. Each edit writes the new value into DebugData by
 * reflection, forwards it to the manager through UpdateData and then redraws, and every redraw
 * posts AfterParameterChanged.
 */
using ELNONEX.Event;
using ELNONEX.UI;
using ELNONEX.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class DebugDataScreen : ScreenBase 
{
    private Dictionary<string, InputField> m_inputFields;
    private Dictionary<string, GameObject> m_checkBoxes;

    private DebugDataManager m_debugDebugDataManager;
    /// <summary>
    /// Holds the name of the float field last clicked. OnUpdateFloatValue writes to this field, so
    /// a click on the input must come before its end-edit.
    /// </summary>
    private string m_selectName;

	public DebugDataScreen()
	{
        m_debugDebugDataManager = Services.Get<DebugDataManager>();

        LoadScreen("Assets/Bundles/UIPrefabs/Debug/DebugDataScreen.prefab", CanvasType.Normal, true, "debug");
        SetEventOnClick(Root, "ExitButton", OnExitClicked);

        InitDebugScreen();
        UpdateScreen();
	}


    void InitDebugScreen()
    {
        DebugData debugData = m_debugDebugDataManager.DebugData;
        // Field types are matched by comparing their full names as strings, e.g. "System.Single"
        // for float.
        FieldInfo[] fields = debugData.GetType().GetFields();

        m_inputFields = new Dictionary<string, InputField>();
        m_checkBoxes = new Dictionary<string, GameObject>();

        InputField inputField = null;
        GameObject checkBox = null;
        for (int i = 0; i < fields.Length; i++)
            if (fields[i].FieldType.ToString() == typeof(System.Single).ToString())
            {
                inputField = GameObjectUtils.GetChildComponent<InputField>(Root, fields[i].Name + "Value");
                // The field is registered even when no InputField was found, and UpdateScreen then
                // skips that null entry.
                m_inputFields.Add(fields[i].Name, inputField);
                if (inputField != null && inputField.gameObject != null)
                {
                    UIEventListener inputFieldListener = UIEventListener.Get(inputField.gameObject);
                    if (inputFieldListener != null)
                    {
                        inputFieldListener.onClickGameObject = OnSelectInputField;
                    }
                    // onEndEdit passes only the text, so the target field name has to come from
                    // m_selectName instead of from the callback.
                    inputField.onEndEdit.AddListener(OnUpdateFloatValue);
                }
            }
            else if (fields[i].FieldType.ToString() == typeof(System.Boolean).ToString() && fields[i] != null)
            {
                checkBox = GameObjectUtils.FindChild(Root, fields[i].Name);
                if (checkBox != null)
                {
                    // Keyed by the object's name, while UpdateScreen looks entries up by field
                    // name, so the object must be named exactly like the field.
                    m_checkBoxes.Add(checkBox.name, GameObjectUtils.FindChild(checkBox, checkBox.name + "Check"));
                    UIEventListener checkBoxListener = UIEventListener.Get(checkBox);
                    if(checkBoxListener != null)
                    {
                        checkBoxListener.onClickGameObject = OnUpdateBooValue;
                    }
                }
            }
    }

    void OnSelectInputField(GameObject button)
    {
        // Strips "Value" to recover the field name, e.g. "SpeedValue" becomes "Speed".
        m_selectName = button.name.Replace("Value", string.Empty);
    }

    void UpdateScreen()
    {
        DebugData debugData = m_debugDebugDataManager.DebugData;
        FieldInfo[] fields = debugData.GetType().GetFields();

        for (int i = 0; i < fields.Length; i++)
        {
            if(fields[i] == null)
            {
                continue;
            }
            string fieldTypeName = fields[i].FieldType.ToString();
            if (fieldTypeName == typeof(System.Single).ToString() && m_inputFields.ContainsKey(fields[i].Name))
            {
                InputField outputField = m_inputFields[fields[i].Name];
                if (outputField != null)
                {
                    // Values use default float formatting, so 1.5 is shown as "1.5".
                    outputField.text = ((float)fields[i].GetValue(debugData)).ToString();
                }
            }
            else if (fieldTypeName == typeof(System.Boolean).ToString() && m_checkBoxes.ContainsKey(fields[i].Name))
            {
                GameObject checkBox = m_checkBoxes[fields[i].Name];
                if (checkBox != null)
                {
                    // The Check child is visible when the bool is true and hidden when it is
                    // false.
                    checkBox.SetActive((bool)fields[i].GetValue(debugData));
                }
            }
        }

        // Sent on every redraw, including the first one from the constructor, so listeners can
        // reapply the parameters.
        Services.Get<EventManager>().SendEvent((int)EGameEvents.AfterParameterChanged, null, false);
    }

    void OnExitClicked()
    {
        Services.Get<EventManager>().SendEvent((int)EGameEvents.CloseDebugDataScreen, null, false);
    }

    void OnUpdateFloatValue(string value)
    {
        DebugData debugData = m_debugDebugDataManager.DebugData;
        FieldInfo field = debugData.GetType().GetField(m_selectName);
        field.SetValue(debugData, float.Parse(value));
        // Reads back the value just set, so the manager receives the parsed float.
        m_debugDebugDataManager.UpdateData(m_selectName, (float)field.GetValue(debugData));

        if(field.Name == "PlayerCoin")
        {
            var localPlayerCtrl = Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer();
            // AddCoin receives the difference, not the new total. Typing 500 with 320 coins adds
            // 180; typing 100 adds -220.
            localPlayerCtrl.AddCoin(int.Parse(value) - localPlayerCtrl.Coin, "debug", "fake", true);
        }

        UpdateScreen();
    }

    void OnUpdateBooValue(GameObject button)
    {
        DebugData debugData = m_debugDebugDataManager.DebugData;
        FieldInfo field = debugData.GetType().GetField(button.name);
        // Each click flips the stored bool, found by the clicked object's name.
        field.SetValue(debugData, !(bool)field.GetValue(debugData));
        m_debugDebugDataManager.UpdateData(field.Name, (bool)field.GetValue(debugData));

        UpdateScreen();
    }
}
