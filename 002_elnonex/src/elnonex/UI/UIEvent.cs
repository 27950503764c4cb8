/*
 * Serializable event name turned into an EGameEvents value on demand; GetEnum logs a warning
 * whenever the result is Invalid.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace ELNONEX.UI {
    [Serializable]
	public class UIEvent {
        [SerializeField]
        public string EventName;
		
		public EGameEvents GetEnum() {
			var output = StringToEnum(EventName);
			
			if (output == EGameEvents.Invalid) {
				RiDebug.LogWarningFormat("Won't send event {0} because it doesn't exist in the enum",EventName);
			}
			
			return output;
		}
		
		public static EGameEvents StringToEnum(string stringValue) {
			if (String.IsNullOrEmpty(stringValue) == true) {
				return EGameEvents.Invalid;
			}
			
			try {
				// Enum.Parse is case-sensitive and throws on unknown names, which the catch turns
				// into Invalid; numeric strings also parse.
				object obj = Enum.Parse(typeof(EGameEvents), stringValue);
				return obj == null ? EGameEvents.Invalid : (EGameEvents)obj;
			}
			catch {
				return EGameEvents.Invalid;
			}
		}
	}
}
