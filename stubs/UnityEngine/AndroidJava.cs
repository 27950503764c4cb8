// Stand-in for Unity's Android bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass, AndroidJNI,
// AndroidJNIHelper, jvalue): there is no Java device here, so calls do nothing and return defaults;
// an asked-for Java object is a blank stand-in object, so that chained calls go on returning defaults.
// The JNI calls are kept (AndroidJNI.Calls: "class.method" and the arguments, a java.lang.String as its text), so
// what the game sends to its Java SDKs (the analytics) can be read back.
// The one device value asked for, Settings.Secure's "android_id", is the host's device id (Host.DeviceId).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_ClassName;
        readonly object[] m_Args;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            m_Args = args;
        }

        // What a JNI argument holds: a java.lang.String's text, else the object.
        internal object Value
        {
            get { return m_ClassName == "java.lang.String" && m_Args.Length > 0 ? m_Args[0] : this; }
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
        public IntPtr GetRawClass() { return AndroidJNI.Handle(m_ClassName); }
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
        internal object m_Value;
    }

    public static class AndroidJNI
    {
        static readonly List<string> s_Names = new List<string>();

        public static readonly List<KeyValuePair<string, object[]>> Calls = new List<KeyValuePair<string, object[]>>();

        // A class or method handle: its name's place in the list.
        internal static IntPtr Handle(string name)
        {
            int index = s_Names.IndexOf(name);
            if (index < 0)
            {
                s_Names.Add(name);
                index = s_Names.Count - 1;
            }
            return new IntPtr(index + 1);
        }

        internal static string Name(IntPtr handle)
        {
            int index = (int)handle - 1;
            return index >= 0 && index < s_Names.Count ? s_Names[index] : null;
        }

        static void Record(IntPtr methodID, jvalue[] args)
        {
            Calls.Add(new KeyValuePair<string, object[]>(Name(methodID), Array.ConvertAll(args ?? new jvalue[0], arg => arg.m_Value)));
        }

        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { Record(methodID, args); }
        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { Record(methodID, args); }
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { Record(methodID, args); return IntPtr.Zero; }
        public static IntPtr CallStaticObjectMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { Record(methodID, args); return IntPtr.Zero; }
        public static bool CallBooleanMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { Record(methodID, args); return false; }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { return AndroidJNI.Handle(AndroidJNI.Name(javaClass) + "." + methodName); }
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature, bool isStatic) { return GetMethodID(javaClass, methodName, signature); }

        public static jvalue[] CreateJNIArgArray(object[] args)
        {
            return Array.ConvertAll(args ?? new object[0], arg => new jvalue { m_Value = arg is AndroidJavaObject java ? java.Value : arg });
        }
    }
}
