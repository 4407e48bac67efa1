// Stand-in for UnityEngine's Instantiate: clones an object tree the way Unity's serializer copies it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Engine components copy all their state; script fields copy as Unity serializes them (public or
    // [SerializeField], not [NonSerialized] / readonly, of a serializable type). References to objects of
    // the cloned tree point at the clones; other object references stay as they are.
    internal static class Cloner
    {
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject || original is Component)
            {
                GameObject src = original as GameObject ?? ((Component)original).gameObject;
                var created = new List<GameObject>();
                GameObject root = CreateTree(src, map, created);
                foreach (KeyValuePair<Object, Object> p in map)
                    if (p.Key is Component c && !(c is Transform))
                        CopyFields(c, p.Value, c.GetType(), map, 0);
                foreach (KeyValuePair<Object, Object> p in map)
                    if (p.Key is Transform t) CopyFields(t, p.Value, typeof(Transform), map, 0);
                root.name = src.name + "(Clone)";
                Transform rt = root.transform;
                if (parent != null)
                {
                    rt.m_Parent = parent;
                    parent.m_Children.Add(rt);
                }
                if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation.Value; }
                else if (parent == null || worldSpace) { rt.position = src.transform.position; rt.rotation = src.transform.rotation; }
                foreach (GameObject go in created) EngineHost.Register(go);
                if (root.activeInHierarchy) EngineHost.Activate(root);
                return map[original];
            }
            if (original is Material m) return new Material(m) { name = m.name + "(Clone)" };
            Object copy = (Object)NewInstance(original.GetType());
            map[original] = copy;
            CopyFields(original, copy, original.GetType(), map, 0);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                EngineHost.CallMessage(copy, "Awake");
                EngineHost.CallMessage(copy, "OnEnable");
            }
            return copy;
        }

        static GameObject CreateTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> created)
        {
            var go = new GameObject(src.name, false) { layer = src.layer };
            go.m_ActiveSelf = src.m_ActiveSelf;
            created.Add(go);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var clone = (Component)NewInstance(c.GetType());
                EngineHost.Attach(go, clone);
                map[c] = clone;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject childClone = CreateTree(child.gameObject, map, created);
                childClone.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(childClone.transform);
            }
            return go;
        }

        static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == s_EngineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !IsSerializedField(f)) continue;
                    if (f.IsInitOnly && engine) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, engine, depth));
                }
            }
        }

        static bool IsSerializedField(FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsLiteral && IsSerializableType(f.FieldType);

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested containers, such as an array of arrays or an array of Lists, pass this check
            // and get copied, whereas Unity's serializer does not serialize such nested
            // containers.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Assembly == s_EngineAssembly) return true;
            return !t.IsAbstract && !t.IsInterface && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, bool engine, int depth)
        {
            // A null value stays null even in a field of a custom [Serializable] class; for such a
            // field Unity's serializer gives the clone a new default instance instead.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object clone) ? clone : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (t.IsValueType && t.Assembly == s_EngineAssembly) return v;
            if (depth > 10) return null;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, engine, depth + 1), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (object e in list) copy.Add(CopyValue(e, et, map, engine, depth + 1));
                return copy;
            }
            if (v is IDictionary dict)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, typeof(object), map, engine, depth + 1);
                return copy;
            }
            if (engine && t.Assembly != s_EngineAssembly && !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            object result = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : NewInstance(t);
            CopyFields(v, result, t, map, depth + 1);
            return result;
        }
    }
}
