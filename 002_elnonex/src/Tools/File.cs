using UnityEngine;

namespace Tools
{
	/// <summary>
	/// Reads the game's data files (debug, quality and match settings) from the resources folder.
	/// </summary>
	public static class File
	{
		/// <summary>
		/// Parses the text asset at the resources path as JSON; a missing file gives null.
		/// </summary>
		public static T LoadJsonObj<T>(string path)
		{
			TextAsset asset = Resources.Load<TextAsset>(path);
			if (asset == null)
			{
				return default(T);
			}
			return Json.FromJson<T>(asset.text);
		}
	}
}
