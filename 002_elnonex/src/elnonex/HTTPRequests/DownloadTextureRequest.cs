/*
 * Fetches a texture through the shared HttpRequestManager. The caller's delegate travels as user
 * data, so one static callback can return the result cast to Texture2D to the right caller.
 */
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
	public class DownloadTextureRequest
	{
		public delegate void OnHttpRequestTextureComplete(Texture2D texture);

		private static WebRequest.OnTextureComplete s_OnCompleteCallback = Callback;

		public static int Send(string url, OnHttpRequestTextureComplete onTextureReady)
		{
			return Services.Get<HttpRequestManager>().GetTexture(url, s_OnCompleteCallback, onTextureReady);
		}

		/// <summary>
		/// A result that is not a Texture2D arrives as null, and a missing or wrong-typed delegate
		/// is skipped.
		/// </summary>
		private static void Callback(int id, Texture data, object userData)
		{
            (userData as OnHttpRequestTextureComplete)?.Invoke(data as Texture2D);
		}
	}
}
