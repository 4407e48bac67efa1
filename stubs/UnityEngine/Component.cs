// Stand-in for UnityEngine's Component and Behaviour: the parts attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Started;
        [NonSerialized] internal bool m_OnEnableCalled;

        public GameObject gameObject { get { CheckAlive(); return m_GameObject; } }
        public Transform transform { get { CheckAlive(); return m_GameObject?.m_Transform; } }

        // Using a destroyed component throws, as in Unity.
        internal void CheckAlive()
        {
            if (m_Destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.\nYour script should either check if it is null or you should not destroy the object.");
        }
        public override string name { get => m_GameObject != null ? m_GameObject.name : base.name; set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }

        // Engine components that act every frame (NavMeshAgent, Animator) override this.
        internal virtual void EngineUpdate() { }
        // Whether the component counts as enabled for messages (Behaviour.enabled, Collider.enabled ...).
        internal virtual bool IsEnabledForMessages => true;

        /// <summary>
        /// Unlike gameObject and transform, these lookups do not call CheckAlive, so a destroyed
        /// component does not raise the MissingReferenceException that Unity raises.
        /// </summary>
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => m_GameObject.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_GameObject.GetComponentsInChildren(includeInactive, results);
        public void GetComponentsInChildren<T>(List<T> results) => m_GameObject.GetComponentsInChildren(false, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_GameObject.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type) => m_GameObject.GetComponentInParent(type);

        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        // Setting enabled on an active object runs OnEnable / OnDisable.
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Destroyed || m_GameObject == null) return;
                if (value) EngineHost.EnableBehaviour(this);
                else EngineHost.DisableBehaviour(this);
            }
        }
        internal override bool IsEnabledForMessages => m_Enabled;
    }
}
