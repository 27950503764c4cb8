/*
 * Debug replay of recorded vehicle states: three copies of the car prefab, one per VehicleType,
 * are posed each frame from the records stored under the current step. Init creates the cars and
 * subscribes to the record event and the UI button events. Recording only stores data while
 * toggled on, and that toggle also starts or stops the debug log collector. Stepping moves a
 * shared serial counter forward or back by button, held key or automatic play, and Update applies
 * whatever each type has at that serial and shows a text summary.
 */
using UnityEngine;
using BulletSharp;
using System.Collections.Generic;
using ELNONEX.Utils;
using ELNONEX.Event;

/// <summary>
/// 將Client的PlayerMovement送給來的位置的時候，記錄下來。
/// 已於設定，要記錄的給予GameEvent，記綠在Vehicle->Update
/// 按下Record2記綠開關，按下Stop後，停止記錄。
/// sc/BulletCar/Scripts/Debug/Relative/DebugRecordSimulate.prefab
/// </summary>
public class BulletVehicleRecordSimulate : MonoBehaviour
{
    private const string PREFAB_PATH_VEHICLE = "Prefabs/BulletCar";
    /// <summary>
    /// Enum order fixes the list index: before is 0, after is 1, server is 2, and the button
    /// handlers and record lookups rely on it.
    /// </summary>
    public enum VehicleType
    {
        before,
        after,
        server
    }
    
    //從utyCar->Prefabs裡生成，抓取HisotryStorage做資料的計算, 抓去BillVehicle存取車子裡的數值。
    List<BulletVehicle> m_vehicles = new List<BulletVehicle>();

    /// <summary>
    /// key 1: abefore , after, server
    /// key : serialCount INT
    /// </summary>
    Dictionary<VehicleType, Dictionary<int, GameEventTypes.BulletSimulateRecord>> m_records = new Dictionary<VehicleType, Dictionary<int, GameEventTypes.BulletSimulateRecord>>();

    private GameEventListener m_eventListener;//監聽按鈕事件。
    private ELNONEX.UI.BulletRecordSimulateUI m_recordUI;//用來設定所有Button事件，這個Event是由這邊監聽，有事件出現時，就會做出對應的事件。
    private bool m_isPlay = false;
    /// <summary>
    /// Current serial being shown; at -1 or below nothing is applied.
    /// </summary>
    private int m_step = -1;
    System.Text.StringBuilder m_debugInfo = new System.Text.StringBuilder();
    bool m_startRecord;

    
    public BulletVehicleRecordSimulate()
    {
        
    }
    
    /// <summary>
    /// Only hides cars that Init has already created; the UI object built here is used by every
    /// Update.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < m_vehicles.Count; ++i)
        {
            m_vehicles[i].gameObject.SetActive(false);
        }
        m_recordUI = new ELNONEX.UI.BulletRecordSimulateUI();
    }

    public void Init()
    {
        CreateVehicle();
        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.Bullet_Record_Simulate, OnRecordSimulate);
        m_eventListener.ListenForEvent(EGameEvents.Bullet_Record_Simulate_PlayClick, OnPlayClick);
        m_eventListener.ListenForEvent(EGameEvents.Bullet_Record_Simulate_RecordClick, OnRecordClick);
        m_eventListener.ListenForEvent(EGameEvents.Bullet_Record_Simulate_StopClick, OnStopClick);
        m_eventListener.ListenForEvent(EGameEvents.Bullet_Record_Simulate_ForwardClick, OnForwardClick);
        m_eventListener.ListenForEvent(EGameEvents.Bullet_Record_Simulate_BackwardClick, OnBackwardClick);
        m_eventListener.ListenForEvent(EGameEvents.Bullet_Record_Simulate_ServerObjClick, (object eventData)=> {
            m_vehicles[2].gameObject.SetActive((bool)eventData);
            return null;
        });
        m_eventListener.ListenForEvent(EGameEvents.Bullet_Record_Simulate_BeforeObjClick, (object eventData)=> {
            m_vehicles[0].gameObject.SetActive((bool)eventData);
            return null;
        });
        m_eventListener.ListenForEvent(EGameEvents.Bullet_Record_Simulate_AfterObjClick, (object eventData)=> {
            m_vehicles[1].gameObject.SetActive((bool)eventData);
            return null;
        });
    }

    /// <summary>
    /// 車子在場景上錯開距離，才能分別看到重播時車子的狀態。
    /// </summary>
    private void CreateVehicle()
    {        
        int index = 0;
        // One prefab instance per enum value, added in enum order, so m_vehicles[i] and
        // m_records[(VehicleType)i] refer to the same type.
        foreach (VehicleType type in System.Enum.GetValues(typeof(VehicleType)))
        {
            GameObject bulletCar = Object.Instantiate(ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().Load(PREFAB_PATH_VEHICLE)) as GameObject;
            bulletCar.name = type.ToString();
            BulletVehicle vehicle = bulletCar.GetComponent<BulletVehicle>();
            m_vehicles.Add(vehicle);
            m_records[(VehicleType)index] = new Dictionary<int, GameEventTypes.BulletSimulateRecord>();
            index++;
        }
    }
    
    private ELNONEX.Event.EventResult OnPlayClick(object args)
    {
        // Play only shows the cars; turning play off stops auto-stepping in Update but leaves them
        // visible.
        m_isPlay = !m_isPlay;
        Play();
        return null;
    }

    /// <summary>
    /// 開始紀錄Client接收到的MovementData所送過來的狀態位置
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    private ELNONEX.Event.EventResult OnRecordClick(object args)
    {
        m_startRecord = !m_startRecord;
        // Also toggles the debug collector, so stopping a recording writes its log files.
        ELNONEX.ServiceLocator<BulletVehicleDebugCollect>.Instance.SetStartLog(m_startRecord);        
        return null;
    }

    private ELNONEX.Event.EventResult OnStopClick(object args)
    {
        Stop();
        return null;
    }
    
    private ELNONEX.Event.EventResult OnForwardClick(object args)
    {
        PlayStepRecord(true);
        return null;
    }

    private ELNONEX.Event.EventResult OnBackwardClick(object args)
    {
        PlayStepRecord(false);
        return null;
    }

    /// <summary>
    /// 開始播放，當檔案讀取完畢時，按下Play，播放到檔案裡的紀錄結束為止。
    /// 會將讀近來的車歷史資料利用step載入，開始播放。
    /// </summary>
    public void Play()
    {
        for (int i = 0; i < m_vehicles.Count; ++i)
        {
            // With no collision mask, the replay cars don't collide with anything while they are
            // posed from records.
            m_vehicles[i].VehicleData.rigidBody.collisionMask = CollisionFilterGroups.None;
            m_vehicles[i].gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// 當車子正在讀取時，才可以執行，暫停。
    /// </summary>
    public void Stop()
    {
        for(int i = 0; i < m_vehicles.Count; ++i)
        {
            m_vehicles[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Forward always adds one; back subtracts one and, only when that lands exactly on -1,
    /// searches for the first recorded serial.
    /// </summary>
    public void PlayStepRecord(bool isforward)
    {
        if(isforward)
        {
            m_step++;
        }
        else
        {
            m_step--;
            if(m_step == -1)
            {
                int i = -1;
                int count = 1000000;
                // The probe index rises once per type visited, so serial i is checked only against
                // type i mod 3: serial 0 against before, 1 against after, 2 against server, then 3
                // against before again. The first hit becomes the step; if none is found within
                // about a million probes, m_step stays -1.
                while(i < count)
                {
                    for (int j = 0; j < m_vehicles.Count; ++j)
                    {
                        i++;
                        if (m_records[(VehicleType)j].ContainsKey(i) == false)
                        {
                            continue;
                        }
                        m_step = i;
                        break;
                    }
                    if(m_step != -1)
                    {
                        break;
                    }
                }
            }
        }
    }

    void Update()
    {
        // GetKey fires every frame while the key is held, so holding minus or equals steps once
        // per frame.
        if (Input.GetKey(KeyCode.Minus))
        {
            PlayStepRecord(false);
        }
        if (Input.GetKey(KeyCode.Equals))
        {
            PlayStepRecord(true);
        }

        // Play advances one serial per frame.
        if (m_isPlay)
        {
            PlayStepRecord(true);
        }

        for (int i = 0; i < m_vehicles.Count; ++i)
        {
            // A type with no record at this serial is left untouched this frame.
            if (m_records[(VehicleType)i].ContainsKey(m_step) == false || m_step < 0)
            {
                continue;
            }
            var data = m_records[(VehicleType)i][m_step];
            m_vehicles[i].SetPosition(data.pos);
            m_vehicles[i].SetRotation(data.rotate);
            m_vehicles[i].SetVelocity(data.velocity);
            m_vehicles[i].SetAngularVelocity(data.angularVelocity);
        }

        // The summary is rebuilt from scratch each frame.
        m_debugInfo.Length = 0;
        m_debugInfo.AppendFormat("Now Step:{0}\n", m_step);
        foreach (VehicleType type in System.Enum.GetValues(typeof(VehicleType)))
        {
            if (m_records[type].ContainsKey(m_step) == false)
            {                
                m_debugInfo.AppendFormat("{0}: serial = {1}\n  -- ", type.ToString(), m_step);
            }
            else
            {
                m_debugInfo.AppendFormat("{0}: serial={1}\n pos={2}\n v={3}\n", type.ToString(), m_records[type][m_step].serialNum, m_records[type][m_step].pos, m_records[type][m_step].velocity);
            }            
        }
        m_recordUI.SetDebugInfoText(m_debugInfo.ToString());
    }

    /// <summary>
    ///record的事件，是由Vehicle本身使用GameEvent進行SendEvent，將資料記錄下來，做為之後重播用。
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    private ELNONEX.Event.EventResult OnRecordSimulate(object args)
    {
        if (m_startRecord == false)
        {
            return null;
        }
        var data = (GameEventTypes.BulletSimulateRecord)args;
        // A later record with the same type and serial replaces the earlier one.
        m_records[data.vehicleType][data.serialNum] = data;
        return null;
    }
}
