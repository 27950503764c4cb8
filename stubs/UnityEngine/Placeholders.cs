// Part of the Unity stand-in: blank placeholders for what no file holds (prefabs, sprites, textures, materials,
// audio, fonts). A component added to an object gets its serialised reference fields of UnityEngine.Object types
// filled with blank placeholders of the declared type, as a prefab wired to empty objects would be: a Component
// type gets a new child object holding that component. Arrays and lists are empty; nesting stops at k_MaxDepth.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        const int k_MaxDepth = 4;
        const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_StandIn = typeof(Object).Assembly;

        internal static void FillReferences(Component component, int depth)
        {
            FillFields(component, component.gameObject, depth, 0);
        }

        // Serialised fields left null are filled as the engine deserialises them: UnityEngine.Object types with blank
        // placeholders (while the depth allows), arrays and lists empty, strings "", [Serializable] classes a new
        // instance filled the same way.
        static void FillFields(object target, GameObject owner, int depth, int nesting)
        {
            for (Type type = target.GetType(); type != null && type.Assembly != s_StandIn; type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(k_Fields))
                {
                    if (!Cloner.IsSerialized(field, false) || field.GetValue(target) != null)
                        continue;
                    object value = Blank(field, owner, depth, nesting);
                    if (value != null)
                        field.SetValue(target, value);
                }
        }

        static object Blank(FieldInfo field, GameObject owner, int depth, int nesting)
        {
            Type type = field.FieldType;
            if (typeof(Object).IsAssignableFrom(type))
                return depth + 1 < k_MaxDepth ? Create(type, field.Name, owner, depth + 1) : null;
            if (type == typeof(string))
                return "";
            if (type.IsArray && type.GetArrayRank() == 1)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (nesting < 5 && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object instance = Activator.CreateInstance(type, true);
                FillFields(instance, owner, depth, nesting + 1);
                return instance;
            }
            return null;
        }

        // A blank object of the asked type; a GameObject or Component one is placed under `parent`, or, with no
        // parent, made a loaded asset (a prefab: not in the scene until instantiated).
        internal static Object Create(Type type, string name, GameObject parent, int depth)
        {
            if (type.IsAbstract || type.IsInterface)
                return null;
            if (type == typeof(GameObject))
            {
                GameObject go = NewObject(name, parent);
                if (parent == null && Host.NamedPrefabContent.TryGetValue(name, out Action<GameObject> fillAsPrefab))
                    fillAsPrefab(go);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (depth >= k_MaxDepth)
                    return null;
                GameObject holder = NewObject(name, parent);
                return holder.AddComponent(type, depth);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject data = ScriptableObject.CreateInstance(type);
                data.name = name;
                return data;
            }
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return null;
            Object blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        internal static GameObject NewChild(string name, GameObject parent)
        {
            return NewObject(name, parent);
        }

        // Blank objects get a RectTransform, which serves both UI and 3D callers.
        static GameObject NewObject(string name, GameObject parent)
        {
            GameObject go = parent == null ? new GameObject(name, true) : new GameObject(name);
            go.m_Placeholder = true;
            go.EnsureRectTransform();
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
