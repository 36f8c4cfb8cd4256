// Part of the stand-in for UnityEngine.Object.Instantiate (Unity engine): clones as Unity's serializer does.
// A new GameObject tree; each component a new instance made by its constructor (field initializers run);
// then the serialized fields copied: public or [SerializeField], not [NonSerialized], static or readonly,
// of a type Unity serializes. References to objects inside the cloned tree point at the copies (in lists
// and arrays too), [Serializable] plain classes and structs are copied by value, other references are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // A new instance through its parameterless constructor, public or not.
        internal static object New(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, null, null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object asset = (Object)New(original.GetType());
                map[original] = asset;
                CopyFields(original, asset, map);
                asset.name = original.name + "(Clone)";
                if (asset is ScriptableObject)
                {
                    Engine.SendMessage(asset, "Awake");
                    Engine.SendMessage(asset, "OnEnable");
                }
                return asset;
            }

            // The copy's root stays inactive until every field is set, so no message runs before.
            GameObject copy = CopyTree(source, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                }
            }
            Transform t = copy.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent == null || worldSpace)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            copy.name = source.name + "(Clone)";
            bool wasActive = copy.activeInHierarchy;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            Engine.ActiveChanged(copy, wasActive);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, parent != null && source.m_ActiveSelf, source.transform is RectTransform);
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.CopyFrom(source.transform);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            foreach (Component c in source.m_Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var nc = (Component)New(c.GetType());
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
                if (c is Behaviour b)
                {
                    ((Behaviour)nc).m_Enabled = b.m_Enabled;
                }
            }
            foreach (Transform child in source.transform.m_Children)
            {
                CopyTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        static bool IsEngineBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(ValueType);

        // Copies the serialized fields declared from the object's type down to the engine's base classes.
        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = source.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (IsSerialized(f))
                    {
                        f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
                    }
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                && IsSerializableType(f.FieldType, true);
        }

        static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            }
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer)
            {
                return false;
            }
            string ns = t.Namespace ?? "";
            if (ns == "UnityEngine" || ns == "Unity.Mathematics")
            {
                return t.IsValueType || IsMarkedSerializable(t);
            }
            return IsMarkedSerializable(t) && !ns.StartsWith("System");
        }

        static bool IsMarkedSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // Unity's serializer does not keep null in a field of a [Serializable] plain class
                // and gives the clone an empty instance. Here such a field stays null.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case string _:
                    return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                    }
                    return newArray;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map, depth));
                    }
                    return newList;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType && (t.Namespace == "UnityEngine" || t.Namespace == "Unity.Mathematics"))
            {
                return value;
            }
            // A [Serializable] plain class or struct: a new one with its serialized fields copied (Unity
            // stops at a depth of 10).
            if (depth >= 10)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            object result = t.IsValueType ? Activator.CreateInstance(t) : New(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }
    }
}
