// Stands in for tw.com.championtek.VideoConverter, the native Android plugin that encodes captured JPG frames
// into an mp4 with its progress dialogs, which can't be had (no device): it takes the frames it is given,
// shows no dialog and encodes nothing; when the frames are finished it answers the object named in
// InitVars through its callback method, as the plugin does, with the path the video would have.
using System.IO;
using UnityEngine;

namespace tw.com.championtek
{
    public class VideoConverter : MonoBehaviour
    {
        private string m_objectName;
        private string m_callbackName;
        private string m_videoPath;

        public void InitVars(string objectName, string callbackName, string videoName, string audioPath, int width, int height, int frameRate, bool loop, bool saveToCameraRoll)
        {
            m_objectName = objectName;
            m_callbackName = callbackName;
            m_videoPath = Path.Combine(Application.persistentDataPath, videoName);
        }

        public void ConvertImageToVideo(byte[] jpgBytes, int index)
        {
        }

        public void ConvertImagesFinished()
        {
            GameObject target = GameObject.Find(m_objectName);
            if (target != null)
            {
                target.SendMessage(m_callbackName, m_videoPath);
            }
        }

        public void DisplayProgress(string title, string message)
        {
        }

        public void DismissProgress()
        {
        }

        public void DisplayMessage(string message)
        {
        }
    }
}
