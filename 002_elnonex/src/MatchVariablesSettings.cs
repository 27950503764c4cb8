/*
 * Loads a list of match variable descriptors from a JSON file and looks them up by id or by
 * valueName. GenerateScript reads the same kind of file and writes a C# class of public fields,
 * one per entry that is not debug data. LoadDataTxt must run before any lookup, because every
 * getter reads m_dataObj without a null check.
 */
using UnityEngine;

public class MatchVariablesSettings {

	/// <summary>
	/// Describes one variable: its type and default value as text, the field name to generate, and
	/// the category used for headers.
	/// </summary>
	[System.Serializable]
	public class Setting{
		public int id;
		public string tabName;
		public string categoryName;
		public string displayName;
		public string valueName;
		public string valueType;
		public string defaultValue;
		public UnityEngine.Object actionOnChanged;
		public bool isDebugData;
	}
	[System.Serializable]
	public class DataObject{
		public Setting[] datas;
	}
	DataObject m_dataObj;

	public MatchVariablesSettings(){
	}

	public void LoadDataTxt(string dataTxtPath){
		m_dataObj = Tools.File.LoadJsonObj<DataObject> (dataTxtPath);
	}

	/// <summary>
	/// A linear scan that returns the first entry with a matching id, or null when none matches.
	/// </summary>
	public Setting GetSetting(int id){
		for (int i = 0; i < m_dataObj.datas.Length; i++) {
			if (m_dataObj.datas [i].id == id) {
				return m_dataObj.datas [i];
			}
		}
		return null;
	}

	/// <summary>
	/// Uses string equality on valueName, so the match is case-sensitive and returns the first hit,
	/// or null.
	/// </summary>
	public Setting GetSettingByValueName(string valueName){
		for (int i = 0; i < m_dataObj.datas.Length; i++) {
			if (m_dataObj.datas [i].valueName == valueName) {
				return m_dataObj.datas [i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the loaded array itself, so changes to its elements affect later lookups.
	/// </summary>
	public Setting[] GetSettings(){
		return m_dataObj.datas;
	}

	/// <summary>
	/// Setting does not override Equals, so this compares references. Inside GenerateScript the
	/// element comes from the same array, so the result is its own index.
	/// </summary>
	static int FindSettingIdx(Setting[] settings, Setting setting){
		for (int i = 0; i < settings.Length; i++) {
			if (settings [i].Equals (setting)) {
				return i;
			}
		}
		return -1;
	}

	public static void GenerateScript(string dataTxtPath){
		string classNameCS = "MatchVariablesDataObject";
		string savePath = Application.dataPath + string.Format("/Scripts/Data/{0}.cs", classNameCS);
		DataObject configs = Tools.File.LoadJsonObj<DataObject> (dataTxtPath);

		string script = string.Empty;
		script += "// ********************************" + System.Environment.NewLine;
		script += "// This file is generate by code" + System.Environment.NewLine;
		script += "// Search \"Generate Match Var Data Obj\" for more details" + System.Environment.NewLine;
		script += "// ********************************" + System.Environment.NewLine;
		script += string.Empty + System.Environment.NewLine;
		script += System.Environment.NewLine;
		script += string.Empty + System.Environment.NewLine;
		script += "public class " +classNameCS + " {" + System.Environment.NewLine;

		Setting oneConfig = null;
		for (int i = 0; i < configs.datas.Length; i++) {
			oneConfig = configs.datas [i];
			int idx = FindSettingIdx (configs.datas, oneConfig);

			// ---- Add Categroy Name
			if (idx > 0) { // Not first one
				// A header is written only when the category changes from the previous entry, so a
				// category split into two separate runs gets two headers. Headers are written even
				// for debug entries, which add no field.
				if (oneConfig.categoryName != configs.datas [idx - 1].categoryName) {
					script += string.Format ("// ----- {0} -----", oneConfig.categoryName) + System.Environment.NewLine;	
				}
			}
			if (idx == 0) { // First Idx Then Always Add Header.
				script += string.Format ("// ----- {0} -----", oneConfig.categoryName) + System.Environment.NewLine;	
			}

			// ---- Add Var
			if (!oneConfig.isDebugData) {
				// Only string values get quotes; all other types are copied as written. For
				// example, type float, name MaxSpeed and default 6f produce a tab followed by
				// "public float MaxSpeed = 6f;".
				script += string.Format ("\tpublic {0} {1} = {2};" + System.Environment.NewLine, 
					oneConfig.valueType, 
					oneConfig.valueName, 
					oneConfig.valueType == "string"?string.Format("\"{0}\"",oneConfig.defaultValue) : oneConfig.defaultValue);
			}
		}

		script += "}" + System.Environment.NewLine;
		// Overwrites MatchVariablesDataObject.cs under Assets/Scripts/Data, replacing any edits
		// made to that file.
		System.IO.File.WriteAllText(savePath, script);

		RiDebug.Log ("GenerateScript DONE");
	}


}
