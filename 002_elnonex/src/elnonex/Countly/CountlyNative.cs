using ELNONEX.Service;
using ELNONEX.Utils;

using UnityEngine;
using System.Collections.Generic;
using System;

namespace ELNONEX.Countly
{
    public class CountlyNative
    {
        [Serializable]
        public class WhitelistData
        {
            public string[] events;
        }

        static HashSet<string> m_whitelist;
        static bool m_isRedDebug = false;

        public static void Init()
        {
            InitAndStart("https://countly.example", "YOUR_COUNTLY_APP_KEY", false, false);

            Services.Set<CountlyService>(new CountlyService());
        }

        public static void SetWhiteListData(string[] data)
        {
            m_whitelist = new HashSet<string>();
            for (int i = 0; i < data.Length; i++)
            {
                m_whitelist.Add(data[i]);
            }
        }

        static bool IsInWhiteList(string eventName)
        {
            if (m_whitelist == null)
            {
                return true;
            }
            return m_whitelist.Contains(eventName);
        }

        static void InitAndStart(string serverAddr, string appKey, bool enableLogging, bool testing)
        {
            object[] funcParams = new object[3];
            funcParams[0] = CountlyNative.GetContext();
            funcParams[1] = new AndroidJavaObject("java.lang.String", serverAddr);
            funcParams[2] = new AndroidJavaObject("java.lang.String", appKey);
            CallCountlyMethod("init", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)Lly/count/android/sdk/Countly;", funcParams);

            // init messaging
            funcParams[1] = new AndroidJavaClass("com.tsp.supercharged.plugin.MainUnityPlayerActivity");
            funcParams[2] = new AndroidJavaObject("java.lang.String", "YOUR_SENDER_ID");
            CallCountlyMethod(testing ? "initMessagingTest" : "initMessagingProd", "(Landroid/app/Activity;Ljava/lang/Class;Ljava/lang/String;)Lly/count/android/sdk/Countly;", funcParams);

            CountlyNative.EnableLogging(enableLogging);
            CountlyNative.OnStart();
        }

        public static void OnStart()
        {
            object[] activityObj = new object[] { CountlyNative.GetContext() };
            CallCountlyMethod("onStart", "(Landroid/app/Activity;)V", activityObj, true);

            try
            {
                jvalue[] jArgs = activityObj == null ? new jvalue[0] : AndroidJNIHelper.CreateJNIArgArray(activityObj);
                AndroidJavaClass messagingClass = new AndroidJavaClass("ly.count.android.sdk.messaging.CountlyMessaging");
                IntPtr activityMethodPtr = AndroidJNIHelper.GetMethodID(messagingClass.GetRawClass(),
                        "OnResume", "(Landroid/content/Context;)V", true);

                AndroidJNI.CallStaticVoidMethod(messagingClass.GetRawClass(), activityMethodPtr, jArgs);
            }
            catch (Exception e)
            {
                RiDebug.LogError(e.ToString());
            }
        }

        public static void OnStop()
        {
            CallCountlyMethod("onStop", "()V", isVoidMethod: true);

            try
            {
                object[] activityObj = new object[] { CountlyNative.GetContext() };
                jvalue[] jArgs = activityObj == null ? new jvalue[0] : AndroidJNIHelper.CreateJNIArgArray(activityObj);
                AndroidJavaClass messagingClass = new AndroidJavaClass("ly.count.android.sdk.messaging.CountlyMessaging");
                IntPtr activityMethodPtr = AndroidJNIHelper.GetMethodID(messagingClass.GetRawClass(),
                        "OnPause", "(Landroid/content/Context;)V", true);

                AndroidJNI.CallStaticVoidMethod(messagingClass.GetRawClass(), activityMethodPtr, jArgs);
            }
            catch (Exception e)
            {
                RiDebug.LogError(e.ToString());
            }
        }

        public static void SetCustomData(string key, string value)
        {
            DebugCustomData(key, value);

            object[] funcParams = new object[2];
            funcParams[0] = new AndroidJavaObject("java.lang.String", key);
            funcParams[1] = new AndroidJavaObject("java.lang.String", value);
            CallCountlyMethod("setCustomData", "(Ljava/lang/String;Ljava/lang/String;)V", funcParams, true);
        }

        public static void SetCustomIncrementData(string key, int value)
        {
            DebugCustomIncrementData(key, value);

            object[] funcParams = new object[2];
            funcParams[0] = new AndroidJavaObject("java.lang.String", key);
            funcParams[1] = value;
            CallCountlyMethod("setCustomIncrementData", "(Ljava/lang/String;I)V", funcParams, true);
        }

        public static void SetUsername(string name)
        {
            object[] funcParams = new object[1];
            funcParams[0] = new AndroidJavaObject("java.lang.String", name);
            CallCountlyMethod("setUserName", "(Ljava/lang/String;)V", funcParams, true);
        }

        public static void EnableLogging(bool enable)
        {
            object[] funcParams = new object[1];
            funcParams[0] = enable;
            CallCountlyMethod("setLoggingEnabled", "(Z)Lly/count/android/sdk/Countly;", funcParams);
        }

        public static void SendException(string log)
        {
            DebugException(log);

            object[] funcParams = new object[1];
            funcParams[0] = new AndroidJavaObject("java.lang.String", log);

            CallCountlyMethod("sendException", "(Ljava/lang/String;)V", funcParams, true);
        }

        public static void SetDeviceId(string deviceId)
        {
            object[] funcParams = new object[1];
            funcParams[0] = new AndroidJavaObject("java.lang.String", deviceId);

            CallCountlyMethod("changeDeviceId", "(Ljava/lang/String;)V", funcParams, true);
        }

        public static void SendEvent(Segmentation segmentation, double sum = 0, double duration = 0)
        {
            if (!IsInWhiteList(segmentation.name))
            {
                return;
            }

            DebugMultiContent(segmentation, sum, duration);

            var segs = segmentation.GetSegments();
            if (segs == null || segs.Count == 0)
            {
                SendEvent(segmentation.name, sum, duration);
                SegmentationBuilder.ReturnSegment(segmentation.id);
                return;
            }

            object[] funcParams = new object[5];
            funcParams[0] = new AndroidJavaObject("java.lang.String", segmentation.name);
            funcParams[1] = DictToJavaHash(segs);
            funcParams[2] = 1;
            funcParams[3] = sum;
            funcParams[4] = duration;

            CallCountlyMethod("recordEvent", "(Ljava/lang/String;Ljava/util/Map;IDD)V", funcParams, true);
            SegmentationBuilder.ReturnSegment(segmentation.id);
        }

        public static void SendEvent(string eventName, double sum = 0, double duration = 0)
        {
            if (!IsInWhiteList(eventName))
            {
                return;
            }

            DebugOnlyEvent(eventName, sum, duration);

            object[] funcParams = new object[4];
            funcParams[0] = new AndroidJavaObject("java.lang.String", eventName);
            funcParams[1] = 1;
            funcParams[2] = sum;
            funcParams[3] = duration;

            CallCountlyMethod("recordEvent", "(Ljava/lang/String;IDD)V", funcParams, true);
        }

        static void EnableCrashReporting()
        {
            CallCountlyMethod("enableCrashReporting", "()Lly/count/android/sdk/Countly");
        }

        static bool IsInitialized()
        {
            try
            {
                IntPtr mObject = GetCountlyInstance();
                AndroidJavaClass jc = new AndroidJavaClass("ly.count.android.sdk.Countly");
                IntPtr mMethod = AndroidJNIHelper.GetMethodID(jc.GetRawClass(), "isInitialized", "()Z");

                return AndroidJNI.CallBooleanMethod(mObject, mMethod, new jvalue[0]);
            }
            catch (Exception e)
            {
                RiDebug.LogException(e);
            }
            return false;
        }

        static void CallCountlyMethod(string methodName, string methodSignature, object[] funcParams = null, bool isVoidMethod = false)
        {
            try
            {
                jvalue[] jArgs = funcParams == null ? new jvalue[0] : AndroidJNIHelper.CreateJNIArgArray(funcParams);
                IntPtr instancePtr = GetCountlyInstance();
                AndroidJavaClass instanceClass = new AndroidJavaClass("ly.count.android.sdk.Countly");
                IntPtr methodPtr = AndroidJNIHelper.GetMethodID(instanceClass.GetRawClass(), methodName, methodSignature);

                if (isVoidMethod)
                {
                    AndroidJNI.CallVoidMethod(instancePtr, methodPtr, jArgs);
                }
                else
                {
                    AndroidJNI.CallObjectMethod(instancePtr, methodPtr, jArgs);
                }
            }
            catch (Exception e)
            {
                RiDebug.LogErrorFormat("Failed to call countly method {0}", methodName);
                RiDebug.LogException(e);
            }
        }

        static IntPtr GetCountlyInstance()
        {
            AndroidJavaClass jc = new AndroidJavaClass("ly.count.android.sdk.Countly");
            IntPtr method_StaticHelloWorld = AndroidJNIHelper.GetMethodID(jc.GetRawClass(), "sharedInstance",
                "()Lly/count/android/sdk/Countly;", true);

            IntPtr instancePtr = AndroidJNI.CallStaticObjectMethod(jc.GetRawClass(), method_StaticHelloWorld, new jvalue[0]);
            return instancePtr;
        }

        static AndroidJavaObject GetContext()
        {
            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            return cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }

        static AndroidJavaObject DictToJavaHash(Dictionary<string, string> dict)
        {
            var map = new AndroidJavaObject("java.util.HashMap");
            IntPtr putElement = AndroidJNIHelper.GetMethodID(map.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");

            object[] args = new object[2];

            foreach (var kv in dict)
            {
                args[0] = new AndroidJavaObject("java.lang.String", kv.Key);
                args[1] = new AndroidJavaObject("java.lang.String", kv.Value);

                AndroidJNI.CallObjectMethod(map.GetRawObject(), putElement, AndroidJNIHelper.CreateJNIArgArray(args));
            }

            return map;
        }

        static void DebugException(string value)
        {
#if UNITY_EDITOR
            LogMessage(value);
#endif
        }

        static void DebugCustomData(string key, string value)
        {
#if UNITY_EDITOR
            LogMessage("Setting custom data: " + key + " -> " + value);
#endif
        }

        static void DebugCustomIncrementData(string key, int value)
        {
#if UNITY_EDITOR
            LogMessage("Incrementing data: " + key + " -> " + value);
#endif
        }

        static void DebugOnlyEvent(string eventName, double sum = 0, double duration = 0)
        {
#if UNITY_EDITOR
            LogMessage("Event: " + eventName + " | count = 1 | sum = " + sum + " | duration = " + duration);
#endif
        }

        static void DebugMultiContent(Segmentation segmentation, double sum = 0, double duration = 0)
        {
#if UNITY_EDITOR
            LogMessage("Event: " + segmentation.name + " | count = 1| sum = " + sum + " | duration = " + duration);
            foreach (var pair in segmentation.GetSegments())
            {
                LogMessage(pair.Key + ": " + pair.Value);
            }
#endif
        }

        static void LogMessage(string value)
        {
            if (m_isRedDebug)
            {
                RiDebug.LogError(value);
            }
            else
            {
                RiDebug.Log(value);
            }
        }
    }
}
