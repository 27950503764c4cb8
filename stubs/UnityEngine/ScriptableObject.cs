// Stand-in for Unity's UnityEngine.ScriptableObject: a data object made by CreateInstance; Awake/OnEnable run then.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = "";
            ScriptMethods methods = ScriptMethods.For(type);
            EngineRuntime.Call(instance, methods.Awake);
            EngineRuntime.Call(instance, methods.OnEnable);
            return instance;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(className, false);
                if (type != null && typeof(ScriptableObject).IsAssignableFrom(type))
                    return CreateInstance(type);
            }
            return null;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}
