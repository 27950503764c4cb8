/*
 * DebugData holds tuning and debug settings. DebugDataManager loads these settings from a JSON
 * resource, then overrides each float and bool field with a PlayerPrefs value stored under the
 * field's name, keeping the JSON value when no PlayerPrefs entry exists. UpdateData writes
 * PlayerPrefs only, so the new values reach DebugData on the next LoadData. SetStadiumResData
 * writes into the loaded object, so LoadData must have produced a non-null DebugData first.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using UnityEngine;

[Serializable]
public class DebugData
{
	public float CenterOfMassX;
	public float CenterOfMassY;
	public float CenterOfMassZ;
	public float CarScale;
	public float HitBallVibrateTime;
	public float GoalVibrateTime;
	public float DoubleJumpForwardRollSpeed;
	public float DoubleJumpSidewayRollSpeed;
	public bool UseOverheadCamera;
	public float DownForce;
	public float ReplayTime;
	public float ArenaScaleX;
	public float ArenaScaleY;
	public float ArenaScaleZ;
	public float CarForwardRollAngle;
	public float CarSideRollAngle;
	public float CarCrashSpawnSecond;
	public float CarAimRange;
	public float RedAI01;
	public float RedAI02;
	public float RedAI03;
	public float BlueAI01;
	public float BlueAI02;
	public float BlueAI03;
	public float JoyStickSensitive;
	public float PlayerCoin;
	public float PlayerDiamond;
	public bool AISwitch;
	public bool TimerSwitch;
	public bool CarColliderGizmoSwitch;
	public bool DebugMessageSwitch;

	public DebugData() { }
}

public class DebugDataManager
{
	DebugData m_debugData;

	public DebugDataManager() { }

	public DebugData DebugData{ get{return m_debugData;} }

	public void LoadData()
	{
		// If this returns null, m_debugData stays null and no PlayerPrefs overrides are applied.
		m_debugData = Tools.File.LoadJsonObj<DebugData>("Data/DebugData");
		if (m_debugData!=null){
			// Public instance fields; types other than float and bool are left as loaded.
			FieldInfo[] fieldNames = m_debugData.GetType().GetFields();
			for(int i=0; i<fieldNames.Length; i++) {
				if (fieldNames[i].FieldType.ToString() == "System.Single"){
					fieldNames[i].SetValue(m_debugData, PlayerPrefs.GetFloat(fieldNames[i].Name,(float)fieldNames[i].GetValue(m_debugData)));
				}
				if (fieldNames[i].FieldType.ToString() == "System.Boolean"){
					// Bools are stored as ints, 1 for true; any other stored int reads back as
					// false.
					fieldNames[i].SetValue(m_debugData, PlayerPrefs.GetInt(fieldNames[i].Name,(bool)fieldNames[i].GetValue(m_debugData)?1:0)==1?true:false);
				}
			}
		}
	}

	/// <summary>
	/// The name must equal a DebugData field name for LoadData to apply it.
	/// </summary>
	public void UpdateData(string name , float value)
	{
		PlayerPrefs.SetFloat(name,value);
	}

	public void UpdateData(string name , bool value)
	{
		PlayerPrefs.SetInt(name,value?1:0);
	}

	public void SetStadiumResData(StadiumResData stadiumResData)
	{
		// All six AI fields get the same level, e.g. aiLevel 3 sets every Red and Blue AI value to
		// 3.
		DebugData.RedAI01 = stadiumResData.aiLevel;
		DebugData.RedAI02 = stadiumResData.aiLevel;
		DebugData.RedAI03 = stadiumResData.aiLevel;
		DebugData.BlueAI01 = stadiumResData.aiLevel;
		DebugData.BlueAI02 = stadiumResData.aiLevel;
		DebugData.BlueAI03 = stadiumResData.aiLevel;
	}
}
