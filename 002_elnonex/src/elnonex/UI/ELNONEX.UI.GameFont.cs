/*
 * Loads one shared UI font through the resource manager service on first access and caches it; a
 * failed load is logged and retried on the next access.
 */
using UnityEngine;

namespace ELNONEX.UI
{
	public class GameFont
	{
		private static string DEFAULT_FONT = "big_noodle_titling_oblique";
		private static Font m_defaultFont;

		public static Font DefaultFont {
			get {
				Init ();

				return m_defaultFont;
			}
		}

		public static void Init() {
			if (m_defaultFont != null) {
				return;
			}

			m_defaultFont = ELNONEX.Utils.Services.Get<ResourceManager> ().Load ("Font/" + DEFAULT_FONT, null) as Font;

			if (m_defaultFont == null) {
				RiDebug.LogError ("no default font can load");
			}
		}


	}
}
