/*
 * Serializable music name resolved to a SoundManager.SFX_DEFINE value; null, empty or unparsable
 * names fall back to NONE, and the default "NONE" is parsed like any other name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace ELNONEX.UI {
    [Serializable]
	public class UIEventMusic {
        public string MusicName = "NONE";
		
		public SoundManager.SFX_DEFINE GetEnum() {
			var output = StringToEnum(MusicName);

			return output;
		}
		
		public static SoundManager.SFX_DEFINE StringToEnum(string stringValue) {
			if (String.IsNullOrEmpty(stringValue) == true) {
				return SoundManager.SFX_DEFINE.NONE;
			}
			
			try {
				object obj = Enum.Parse(typeof(SoundManager.SFX_DEFINE), stringValue);
				return obj == null ? SoundManager.SFX_DEFINE.NONE : (SoundManager.SFX_DEFINE)obj;
			}
			catch {
				return SoundManager.SFX_DEFINE.NONE;
			}
		}
	}
}
