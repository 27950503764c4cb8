// Part of the Unity stand-in: Instantiate. Copies a GameObject tree with its components and their serialised
// fields (public or [SerializeField]; for the stand-in's own components all their held values); references inside
// the copied tree point at the copies, as in the engine. Non-serialised fields keep their initial values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object s_Keep = new object();
        static readonly Assembly s_StandIn = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go)
                return CloneTree(go, parent, worldPositionStays, position, rotation);
            if (original is Component component)
            {
                GameObject copy = CloneTree(component.gameObject, parent, worldPositionStays, position, rotation);
                int index = component.gameObject.m_Components.IndexOf(component);
                return index >= 0 && index < copy.m_Components.Count ? copy.m_Components[index] : copy.FindComponent(component.GetType());
            }
            Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, asset, new Dictionary<Object, Object>());
            asset.name = original.name + "(Clone)";
            return asset;
        }

        static GameObject CloneTree(GameObject original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyNode(original, parent, map, pairs);
            root.name = original.name + "(Clone)";
            // A placeholder's references left blank past the nesting limit are filled anew, as an instance of a wired
            // prefab has them.
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
                if (pair.Value.gameObject.m_Placeholder)
                    Placeholders.FillReferences(pair.Value, 1);
            }
            if (position.HasValue)
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation ?? Quaternion.identity;
            }
            else if (parent != null && worldPositionStays)
            {
                root.transform.position = original.transform.position;
                root.transform.rotation = original.transform.rotation;
            }
            foreach (GameObject go in EngineRuntime.Subtree(root))
                go.m_Building = false;
            EngineRuntime.RefreshTree(root);
            return root;
        }

        static GameObject CopyNode(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name);
            copy.m_Building = true;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.isStatic = source.isStatic;
            copy.m_Placeholder = source.m_Placeholder;
            if (source.transform is RectTransform sourceRect)
            {
                copy.EnsureRectTransform();
                ((RectTransform)copy.transform).CopyRectValues(sourceRect);
            }
            Transform t = copy.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            map[source] = copy;
            map[source.transform] = t;
            for (int i = 1; i < source.m_Components.Count; i++)
            {
                Component from = source.m_Components[i];
                Component to = (Component)Activator.CreateInstance(from.GetType(), true);
                to.m_GameObject = copy;
                if (from is Behaviour fromBehaviour)
                    ((Behaviour)to).m_Enabled = fromBehaviour.m_Enabled;
                copy.m_Components.Add(to);
                map[from] = to;
                pairs.Add(new KeyValuePair<Component, Component>(from, to));
            }
            foreach (Transform child in source.transform.m_Children.ToArray())
                CopyNode(child.m_GameObject, t, map, pairs);
            return copy;
        }

        static bool IsEngineBase(Type type)
        {
            return type == typeof(MonoBehaviour) || type == typeof(Behaviour) || type == typeof(Component)
                || type == typeof(Object) || type == typeof(ScriptableObject) || type == typeof(object);
        }

        // What the engine would serialise: public or [SerializeField] fields; of the stand-in's own types, all held values.
        internal static bool IsSerialized(FieldInfo field, bool standInType)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
                return false;
            if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                return false;
            if (standInType)
                return true;
            return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            CopyFields(from, to, map, 0);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type type = from.GetType(); type != null && !IsEngineBase(type); type = type.BaseType)
            {
                bool standIn = type.Assembly == s_StandIn;
                foreach (FieldInfo field in type.GetFields(k_Fields))
                {
                    if (!IsSerialized(field, standIn))
                        continue;
                    object value = CloneValue(field.GetValue(from), map, depth);
                    if (value != s_Keep)
                        field.SetValue(to, value);
                }
            }
        }

        static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // Every value type, including a user struct without [Serializable], is copied whole
            // here, while Unity leaves such a struct out of the copy; a null field also stays null
            // here, while Unity fills a null field of a serialisable class with a new instance.
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            if (value is Object unityObject)
                return map.TryGetValue(unityObject, out Object copy) ? copy : unityObject;
            if (value is Delegate || depth > 10)
                return s_Keep;
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element = CloneValue(array.GetValue(i), map, depth + 1);
                    copy.SetValue(element == s_Keep ? array.GetValue(i) : element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object element = CloneValue(item, map, depth + 1);
                    list.Add(element == s_Keep ? item : element);
                }
                return list;
            }
            // The copy takes the value's runtime type, so a derived object stays derived, while
            // Unity, without [SerializeReference], copies by the field's declared type.
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(value is IEnumerable))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return s_Keep;
        }
    }
}
