// Stand-in for Unity's Android bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass, AndroidJNI,
// AndroidJNIHelper, jvalue): there is no Java device here, so calls do nothing and return defaults;
// an asked-for Java object is a blank stand-in object, so that chained calls go on returning defaults.
// The one device value asked for, Settings.Secure's "android_id", is the host's device id (Host.DeviceId).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        internal AndroidJavaObject()
        {
        }

        internal static T Blank<T>()
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject();
            if (typeof(T) == typeof(AndroidJavaClass))
                return (T)(object)new AndroidJavaClass("");
            return default(T);
        }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Blank<T>(); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (m_ClassName == "android.provider.Settings$Secure" && methodName == "getString" && args.Length > 1 && (args[1] as string) == "android_id" && typeof(T) == typeof(string))
                return (T)(object)Host.DeviceId;
            return Blank<T>();
        }
        public T Get<T>(string fieldName) { return Blank<T>(); }
        public T GetStatic<T>(string fieldName) { return Blank<T>(); }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public IntPtr GetRawClass() { return IntPtr.Zero; }
        public void Dispose() { }

        public override string ToString()
        {
            return "AndroidJavaObject(" + m_ClassName + ")";
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public struct jvalue
    {
    }

    public static class AndroidJNI
    {
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { }
        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { }
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
        public static IntPtr CallStaticObjectMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
        public static bool CallBooleanMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return false; }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { return IntPtr.Zero; }
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature, bool isStatic) { return IntPtr.Zero; }
        public static jvalue[] CreateJNIArgArray(object[] args) { return new jvalue[args == null ? 0 : args.Length]; }
    }
}
