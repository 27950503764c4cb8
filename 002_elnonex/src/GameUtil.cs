/*
 * Static helpers for a Unity game: a UI hit test under the mouse, straight-line position
 * prediction, the Android device ID, the OS version, a cached built-in font and a short language
 * code. The OS version is parsed lazily by SetVersion, which runs from whichever DeviceVersion
 * getter is called while versionMajor is still 0. The font is loaded once and then kept in a
 * static field.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameUtil {
	private static int versionMinor;
	private static int versionRevision;

	private static UnityEngine.Font m_builtinFont;

	/// <summary>
	/// Raycasts through the current EventSystem at the mouse position. With no EventSystem, or if
	/// the raycast throws, the list is returned as it stands, so callers get an empty or partial
	/// list instead of an exception.
	/// </summary>
	public static List<RaycastResult> GetPointerOverUIObject() {
		PointerEventData eventData = new PointerEventData( EventSystem.current );
		eventData.position = new Vector2( Input.mousePosition.x, Input.mousePosition.y );
		List<RaycastResult> result = new List<RaycastResult>();
		EventSystem current = EventSystem.current;
		if ( current != null ) {
			try { 
				EventSystem.current.RaycastAll ( eventData, result );
			} catch {
			}
		}
		return result;
	}

	public static bool IsPointerOverUIObject() {
		return GetPointerOverUIObject().Count > 0;
	}

	/// <summary>
	/// Extrapolates in a straight line: position (1,0,0) with velocity (2,0,0) over 0.5 gives
	/// (2,0,0).
	/// </summary>
	public static UnityEngine.Vector3 Prediction(UnityEngine.Vector3 position, UnityEngine.Vector3 velocity, float time) {
		return position + velocity * time;
	}

	static int versionMajor = 0;

	public static string GetGUID () {
		string GUID = string.Empty;
		// get GUID-UniqueID ( Android only )
		AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject objResolver = objActivity.Call<AndroidJavaObject>("getContentResolver");

		AndroidJavaClass clsSecure = new AndroidJavaClass("android.provider.Settings$Secure");
		GUID = clsSecure.CallStatic<string>("getString", objResolver, "android_id");
		return GUID;
	}

	public static int DeviceVersionMajor() {
		// A value of 0 means the version has not been parsed yet. If the OS string has no number,
		// versionMajor stays 0 and every call parses again.
		if (versionMajor == 0) {
			SetVersion ();
		}

		return versionMajor;
	}

	public static int DeviceVersionMinor() {
		if (versionMajor == 0) {
			SetVersion ();
		}
		return versionMinor;
	}

	public static int DeviceVersionRevision() {
		if (versionMajor == 0) {
			SetVersion ();
		}
		return versionRevision;
	}

	public static Font GetBuiltinFont() {
		if ( m_builtinFont == null ) {
			m_builtinFont = Resources.GetBuiltinResource<Font>( "Arial.ttf" );
		}
		return m_builtinFont;
	}

	public static string GetSystemLang() {
		string lang = "en";
		switch ( Application.systemLanguage )
		{
			case SystemLanguage.ChineseSimplified:
				lang = "zh-cn";
				break;
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseTraditional:
				lang = "zh";
				break;
			case SystemLanguage.German:				// 德文
				lang = "de";
				break;
			case SystemLanguage.Italian:			//意大利文
				lang = "it";
				break;
			case SystemLanguage.French:				// 法文
				lang = "fr";
				break;
			case SystemLanguage.Portuguese:			// 葡萄牙文
				lang = "pt";
				break;
			case SystemLanguage.Spanish:			// 西班牙文
				lang = "es";
				break;
			case SystemLanguage.Korean:				// 南韩文
				lang = "kr";
				break;
		}
		return lang;
	}

	/// <summary>
	/// Takes the first three integers in order, skipping pieces that are not numbers before the
	/// major and minor parts; "OS 10.3.1" splits into "OS","10","3","1" and gives 10, 3, 1.
	/// </summary>
	static void SetVersion() {
		string OSstr = SystemInfo.operatingSystem;
		char[] sep = {'.', ' '};
		string[] slic = OSstr.Split(sep);

		int sliceState = 0;

		for ( int i = 0; i < slic.Length; i++ ) {
			switch( sliceState ) {
				case 0:
					bool flag = Int32.TryParse( slic[i], out versionMajor );
					if ( flag ) {
						sliceState++;
					}
					break;

				case 1:
					bool flagMinor = Int32.TryParse( slic[i], out versionMinor );
					if (flagMinor) {
						sliceState++;
					}
					break;

				case 2:
					// The revision is tried only once, and a failed TryParse leaves it 0.
					Int32.TryParse( slic[i], out versionRevision );
					return;
			}
		}
	}
}
