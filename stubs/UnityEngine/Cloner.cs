// Stand-in for the Unity engine (not Unity itself): the copy that Instantiate makes. Like Unity's
// serializer it copies public and [SerializeField] fields of the project's components (all fields
// of the stand-in's own), points references inside the copied hierarchy at the copies, and leaves
// other fields at their initial values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object CloneLoose(Object original)
        {
            // This stub makes a shallow copy of every field, private ones included, so lists and
            // other objects stay shared with the original; Unity copies only serialized fields and
            // duplicates serializable class values.
            var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var pairs = new List<(Component from, Component to)>();
            GameObject copy = Shell(source, map, pairs);
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            return copy;
        }

        static GameObject Shell(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name, source.transform.GetType());
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            foreach (Component c in source.components)
            {
                Component to = c is Transform ? copy.transform : copy.AddComponent(c.GetType());
                map[c] = to;
                pairs.Add((c, to));
            }
            foreach (Transform child in source.transform.children)
                Shell(child.gameObject, map, pairs).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool own = t.Assembly == typeof(Cloner).Assembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsNotSerialized || (!own && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))))
                        continue;
                    if (Remap(f.GetValue(from), f.FieldType, map, out object value)) f.SetValue(to, value);
                }
            }
        }

        /// <summary>False when the value is not serialized, so the copy keeps its own.</summary>
        static bool Remap(object value, Type declared, Dictionary<object, object> map, out object result)
        {
            result = value;
            if (value == null || value is string || declared.IsPrimitive || declared.IsEnum) return true;
            if (value is Object obj)
            {
                result = map.TryGetValue(obj, out object mapped) ? mapped : obj;
                return true;
            }
            Type type = value.GetType();
            if (type.IsValueType) return true;
            // In this stub a UnityEvent is not copied, so the copy keeps its own fresh event;
            // Unity copies an event's persistent calls, though not listeners added from code.
            if (value is Delegate || value is Events.UnityEventBase) return false;
            if (value is Array array)
            {
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (Remap(array.GetValue(i), element, map, out object item)) copy.SetValue(item, i);
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object entry in (IList)value)
                    copy.Add(Remap(entry, element, map, out object item) ? item : null);
                result = copy;
                return true;
            }
            if (!type.IsSerializable || value is IEnumerable) return false;
            object clone = RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, clone, map);
            result = clone;
            return true;
        }
    }
}
