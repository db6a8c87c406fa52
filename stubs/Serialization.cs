// Stand-in for Unity's serializer, as far as a new component sees it: every serialized field of a
// string, list, array, UnityEvent or [Serializable] class holds an empty value, never null.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace Stubs
{
    internal static class Serialization
    {
        internal static void FillDefaults(object target, int depth = 0)
        {
            // Nested objects get their own fields filled only down to depth 6 here, whereas
            // Unity's serializer goes ten levels deep.
            if (depth > 6)
                return;
            for (var t = target.GetType(); t != null && t.Assembly != typeof(Serialization).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute));
                    if (!serialized || f.GetValue(target) != null)
                        continue;
                    var value = Empty(f.FieldType, depth);
                    if (value != null)
                        f.SetValue(target, value);
                }
            }
        }

        static object Empty(Type type, int depth)
        {
            if (type == typeof(string))
                return "";
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type))
                return null;
            bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>);
            if (list || typeof(UnityEventBase).IsAssignableFrom(type) || (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null))
            {
                var value = Activator.CreateInstance(type);
                if (!list && !typeof(UnityEventBase).IsAssignableFrom(type))
                    FillDefaults(value, depth + 1);
                return value;
            }
            return null;
        }
    }
}
