/*
 * Publishes the server's status as a marker file, with one possible file per Status value, and
 * announces each change as a SERVER_STATUS_UPDATE event. ChangeStatus clears every marker before
 * writing the new one, so at most one marker is left; with the default prefix, Waiting is written
 * as /tmp/RBS_Waiting.
 */
using UnityEngine;
using System.IO;
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ri.Networking.Server
{
    public class ServerStatus
    {
        public enum Status
        {
            Ready,
            Waiting,
            InProgress,
            Shutdown,
            Invalid,
            /// <summary>
            /// Count is not a status: Clear uses it as its loop bound, so any new value must go
            /// before it.
            /// </summary>
            Count
        }

        // The marker files sit in /tmp; a test points this at a folder of its own.
        public static string m_location_prefix = "/tmp/RBS_";

        private static Status m_currentStatus = Status.Invalid;
        public static Status CurrentStatus
        {
            get { return m_currentStatus; }
        }

        public static void Clear()
        {
            for (int i=0;i<(int)Status.Count;++i)
            {
                // File.Delete does not throw for a file that does not exist, so clearing works
                // when no markers are present.
                File.Delete(m_location_prefix + ((Status)i).ToString());
            }
        }

        public static void ChangeStatus(Status status)
        {            
            Clear();
            // Only the file's name carries the status; its content is fixed text.
            File.WriteAllText(m_location_prefix + status.ToString(), "hi");            
            m_currentStatus = status;
            
            Services.Get<EventManager>().SendEvent(EGameEvents.SERVER_STATUS_UPDATE, m_currentStatus);

            Debug.Log("status changed to " + status.ToString());
        }
    }
}
