/*
 * Debug screen for editing network room settings and the physics step at runtime. The constructor
 * loads the prefab, fills each input with the current value from the NetworkDataManager service or
 * Unity's Time, and hooks each input's change event to a handler. Each handler re-parses its
 * field's whole text and writes it back, so values apply while typing.
 */
using UnityEngine;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine.UI;

public class NetworkRoomSettingUI : ScreenBase
{
    InputField m_playerNumInput;
    InputField m_aiRedNumInput;
    InputField m_aiBlueNumInput;
    InputField m_bulletParam1Input;
    InputField m_bulletParam2Input;
    InputField m_bulletParam3Input;
    InputField m_fixedDeltaTimeInput;
    InputField m_physSimMultiplyInput;
    Toggle m_isHost;

    public NetworkRoomSettingUI()
    {
        // The prefab must load first, because every control below is found by child path under
        // Root.
        LoadScreen("Assets/Bundles/UIPrefabs/Debug/NetworkRoomSettingUI.prefab", CanvasType.Normal, true, "ui_prefabs");

        NetworkDataManager ndm = Services.Get<NetworkDataManager>();

        m_playerNumInput = Root.GetChildComponentByPath<InputField>("playerNumInput");
        m_playerNumInput.text = ndm.PLAYER_NUM.ToString();
        m_playerNumInput.onValueChanged.AddListener((string str)=> { OnPlayerNumChange(); });

        m_aiRedNumInput = Root.GetChildComponentByPath<InputField>("AiRedNumInput");
        m_aiRedNumInput.text = ndm.AI_RED_CAR_NUM.ToString();
        m_aiRedNumInput.onValueChanged.AddListener((string str) => { OnAiRedNumChange(); });

        m_aiBlueNumInput = Root.GetChildComponentByPath<InputField>("AiBlueNumInput");
        m_aiBlueNumInput.text = ndm.AI_BLUE_CAR_NUM.ToString();
        m_aiBlueNumInput.onValueChanged.AddListener((string str) => { OnAiBlueNumChange(); });


        m_fixedDeltaTimeInput = Root.GetChildComponentByPath<InputField>("FixedDeltaTimeInput");
        m_fixedDeltaTimeInput.text = Time.fixedDeltaTime.ToString();
        m_fixedDeltaTimeInput.onValueChanged.AddListener((string str) => { OnFixedDeltaTimeChange(); });

        m_isHost = Root.GetChildComponentByPath<Toggle>("IsHost");
        // The host toggle starts unchecked each time the screen is built.
        m_isHost.isOn = false;

        UIEventListener.Get(Root.FindChild("CloseBtn")).onClickGameObject = delegate (GameObject go)
        {
            // Flips visibility instead of only hiding, so the same handler also shows the screen
            // again.
            Visible = !Visible;
        };
    }

    void OnPlayerNumChange()
    {
        // Runs on each keystroke; text that is not a whole integer, such as an empty field or a
        // lone "-", fails TryParse and keeps the last stored count.
        int num = 0;
        bool hr = int.TryParse(m_playerNumInput.text, out num);
        if (hr == true)
        {
            Services.Get<NetworkDataManager>().PLAYER_NUM = num;
        }
    }

    void OnAiRedNumChange()
    {
        int num = 0;
        bool hr = int.TryParse(m_aiRedNumInput.text, out num);
        if (hr == true)
        {
            Services.Get<NetworkDataManager>().AI_RED_CAR_NUM = num;
        }
    }

    void OnAiBlueNumChange()
    {
        int num = 0;
        bool hr = int.TryParse(m_aiBlueNumInput.text, out num);
        if (hr == true)
        {
            Services.Get<NetworkDataManager>().AI_BLUE_CAR_NUM = num;
        }
    }

    void OnFixedDeltaTimeChange()
    {
        float num = 0;
        // float.TryParse reads the text with the current culture's decimal separator.
        bool hr = float.TryParse(m_fixedDeltaTimeInput.text, out num);
        if (hr == true)
        {
            Time.fixedDeltaTime = num;
        }
    }
}
