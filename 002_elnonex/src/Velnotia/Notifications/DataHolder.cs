/*
 * Stores a list of notification entries and a class-name string in a ScriptableObject asset, with
 * a debug print of every entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Velnotia.Notifications {
	[Serializable]
	public class DataHolder : ScriptableObject {
		
		public List<NotificationInstance> notifications = new List<NotificationInstance>();
		public string unityClass = "com.unity3d.player.UnityPlayerNativeActivity";

		/*--DEBUG--*/
		public void print() {
			// An empty list prints nothing.
			foreach (var n in notifications)
				n.Print();
		}
	}
}
