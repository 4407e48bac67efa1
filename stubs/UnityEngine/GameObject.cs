// Stand-in for UnityEngine's GameObject: name, layer, active state, components and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;

        /// <summary>
        /// A plain field with no range check. Unity's layer setter accepts only 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineHost.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        // For Instantiate: an object with a transform, not yet registered.
        internal GameObject(string name, bool register)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (register) EngineHost.Register(this);
        }

        public Transform transform { get { CheckAlive(); return m_Transform; } }
        public GameObject gameObject => this;
        public bool activeSelf { get { CheckAlive(); return m_ActiveSelf; } }
        public bool activeInHierarchy => !m_Destroyed && m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);

        // Using a destroyed object throws, as in Unity.
        internal void CheckAlive()
        {
            if (m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.\nYour script should either check if it is null or you should not destroy the object.");
        }

        public void SetActive(bool value)
        {
            CheckAlive();
            if (m_ActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            bool after = activeInHierarchy;
            if (after && !before) EngineHost.Activate(this);
            else if (before && !after) EngineHost.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => EngineHost.AddComponent(this, componentType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            CheckAlive();
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        List<T> GetComponents<T>(Type type)
        {
            var list = new List<T>();
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) list.Add((T)(object)c);
            return list;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in m_Transform.m_Children)
            {
                c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(typeof(T), includeInactive, list);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); CollectInChildren(typeof(T), includeInactive, results); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }
        void CollectInChildren<T>(Type type, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents<T>(type));
            foreach (Transform child in m_Transform.m_Children) child.gameObject.CollectInChildren(type, includeInactive, list);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        // Calls the named method (any access, 0 or 1 parameter) on every MonoBehaviour of this object.
        public void SendMessage(string methodName, object value)
        {
            CheckAlive();
            // Nothing checks the object's active state, so messages reach the scripts of an
            // inactive object. Unity sends no messages to inactive objects.
            if (!EngineHost.SendMessageTo(this, methodName, value))
                Debug.LogError("SendMessage " + methodName + " has no receiver!", this);
        }
    }
}
