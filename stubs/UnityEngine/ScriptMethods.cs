// Part of the Unity stand-in: finds the message methods (Awake, Start, Update …) a script declares, by name, as
// the engine does, private ones and those of base classes included.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class ScriptMethods
    {
        const BindingFlags k_Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, ScriptMethods> s_Cache = new Dictionary<Type, ScriptMethods>();

        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;
        public MethodInfo OnApplicationPause, OnApplicationFocus, OnApplicationQuit;

        public static ScriptMethods For(Type type)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(type, out ScriptMethods methods))
                    return methods;
                methods = new ScriptMethods
                {
                    Awake = Find(type, "Awake"),
                    OnEnable = Find(type, "OnEnable"),
                    Start = Find(type, "Start"),
                    Update = Find(type, "Update"),
                    FixedUpdate = Find(type, "FixedUpdate"),
                    LateUpdate = Find(type, "LateUpdate"),
                    OnDisable = Find(type, "OnDisable"),
                    OnDestroy = Find(type, "OnDestroy"),
                    OnApplicationQuit = Find(type, "OnApplicationQuit"),
                    OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)),
                    OnApplicationFocus = Find(type, "OnApplicationFocus", typeof(bool)),
                };
                s_Cache[type] = methods;
                return methods;
            }
        }

        static bool IsEngineBase(Type type)
        {
            return type == typeof(MonoBehaviour) || type == typeof(Behaviour) || type == typeof(Component)
                || type == typeof(ScriptableObject) || type == typeof(Object) || type == typeof(object);
        }

        static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, k_Flags, null, parameters, null);
                if (method != null && !method.IsGenericMethodDefinition)
                    return method;
            }
            return null;
        }

        // A method called by name (Invoke, SendMessage, StartCoroutine(string)), preferring the given parameter count.
        public static MethodInfo FindByName(Type type, string name, int parameterCount)
        {
            MethodInfo fallback = null;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo method in t.GetMethods(k_Flags))
                {
                    if (method.Name != name || method.IsGenericMethodDefinition)
                        continue;
                    int count = method.GetParameters().Length;
                    if (count == parameterCount)
                        return method;
                    if (count <= 1 && fallback == null)
                        fallback = method;
                }
            return fallback;
        }
    }
}
