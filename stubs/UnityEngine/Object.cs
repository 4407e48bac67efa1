// Stand-in for UnityEngine.Object: names, instance ids, Unity's null rules, Destroy, Instantiate, FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceID;
        [NonSerialized] readonly int m_InstanceID = --s_NextInstanceID;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal bool m_DestroyPending;
        [NonSerialized] string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }

        // Alive as Unity sees it: not yet destroyed (a pending Destroy takes effect at the end of the frame).
        static bool IsAlive(Object o) => !o.m_Destroyed;

        public static implicit operator bool(Object exists) => (object)exists != null && IsAlive(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null, yNull = (object)y == null;
            if (xNull && yNull) return true;
            if (yNull) return !IsAlive(x);
            if (xNull) return !IsAlive(y);
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other)
        {
            if (other == null) return this == null;
            return other is Object o && this == o;
        }
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            EngineHost.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored and every object is destroyed. Unity refuses to
            // destroy an asset unless that argument is true.
            if ((object)obj == null || obj.m_Destroyed) return;
            EngineHost.DestroyNow(obj);
        }

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Instantiate(original, parent, false);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Cloner.Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, position, rotation, parent);

        // Finds see objects on active GameObjects only, unless includeInactive.
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            foreach (Object o in EngineHost.FindAll(type, includeInactive)) return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) => EngineHost.FindAll(type, includeInactive).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<Object> found = EngineHost.FindAll(typeof(T), includeInactive);
            T[] result = new T[found.Count];
            for (int i = 0; i < result.Length; i++) result[i] = (T)found[i];
            return result;
        }
    }

}
