// Stand-in for what Unity's serializer leaves in a component: serialized fields of a
// [Serializable] class or a List are never null, and Instantiate copies serialized fields,
// pointing references inside the copied tree at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

// Unity's serializer goes by the [Serializable] and [NonSerialized] marks that .NET calls obsolete.
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();

        internal static Type FindType(string name)
        {
            if (!s_Types.TryGetValue(name, out var type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                    .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
                s_Types[name] = type;
            }
            return type;
        }

        internal static MemberInfo Member(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Fields);
                if (f != null) { return f; }
                var p = t.GetProperty(name, Fields);
                if (p != null) { return p; }
            }
            return null;
        }

        internal static Type TypeOf(MemberInfo m) { return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType; }
        internal static object Get(MemberInfo m, object target) { return m is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m).GetValue(target); }
        internal static void Set(MemberInfo m, object target, object value)
        {
            if (m is FieldInfo f) { f.SetValue(target, value); } else { ((PropertyInfo)m).SetValue(target, value); }
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            if (!s_Serialized.TryGetValue(type, out var list))
            {
                var found = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    found.AddRange(t.GetFields(Fields).Where(f => !f.IsInitOnly && !f.IsNotSerialized
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))));
                }
                s_Serialized[type] = list = found.ToArray();
            }
            return list;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && (t.Attributes & TypeAttributes.Serializable) != 0
                && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        /// <summary>Fills null serialized fields as the serializer does, depth first.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            // Nesting stops below depth 4 here, five levels in all; Unity's serializer goes down
            // to a depth limit of ten.
            if (depth > 4) { return; }
            foreach (var f in SerializedFields(target.GetType()))
            {
                var value = f.GetValue(target);
                var type = f.FieldType;
                if (value == null)
                {
                    if (type == typeof(string)) { f.SetValue(target, string.Empty); }
                    else if (IsList(type) || IsSerializableClass(type)) { value = Activator.CreateInstance(type); f.SetValue(target, value); }
                    else if (type.IsArray) { f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0)); }
                }
                if (value != null && IsSerializableClass(type)) { FillDefaults(value, depth + 1); }
            }
        }

        internal static GameObject CloneTree(GameObject source)
        {
            var map = new Dictionary<object, object>();
            var copy = CloneObjects(source, null, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from)
                {
                    foreach (var f in SerializedFields(from.GetType())) { f.SetValue(pair.Value, Copy(f.GetValue(from), map)); }
                }
            }
            copy.m_ActiveSelf = source.m_ActiveSelf;
            foreach (var go in copy.SelfAndDescendants())
            {
                foreach (var c in go.m_Components) { Engine.Register(c); }
            }
            if (copy.activeInHierarchy) { Engine.Activate(copy); }
            return copy;
        }

        static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            go.m_ActiveSelf = parent == null ? false : source.m_ActiveSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) { go.transform.SetParent(parent, false); }
            foreach (var c in source.m_Components.Skip(1))
            {
                var comp = (Component)Activator.CreateInstance(c.GetType(), true);
                comp.m_GameObject = go;
                go.m_Components.Add(comp);
                map[c] = comp;
            }
            foreach (Transform child in source.transform.m_Children) { CloneObjects(child.gameObject, go.transform, map); }
            return go;
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null) { return null; }
            if (value is Object o) { return map.TryGetValue(o, out var mapped) ? mapped : o; }
            var type = value.GetType();
            if (IsList(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) { list.Add(Copy(item, map)); }
                return list;
            }
            if (type.IsArray)
            {
                var from = (Array)value;
                var array = Array.CreateInstance(type.GetElementType(), from.Length);
                for (int i = 0; i < from.Length; i++) { array.SetValue(Copy(from.GetValue(i), map), i); }
                return array;
            }
            if (IsSerializableClass(type))
            {
                var clone = Activator.CreateInstance(type);
                foreach (var f in SerializedFields(type)) { f.SetValue(clone, Copy(f.GetValue(value), map)); }
                return clone;
            }
            // A value of any other type, such as a Dictionary or a class without [Serializable],
            // is handed to the copy as the same reference; Unity does not serialize such fields,
            // so its clone keeps the value its own construction gave.
            return value;
        }
    }
}
