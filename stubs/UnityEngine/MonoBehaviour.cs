// Stand-in for UnityEngine's MonoBehaviour, ScriptableObject and StateMachineBehaviour: script bases with coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        // Runs the routine at once up to its first yield. Refused (null) when the object is inactive, as in Unity.
        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = EngineHost.FindMessage(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!", this);
                return null;
            }
            if (!CanStartCoroutine()) return null;
            var routine = (IEnumerator)m.Invoke(this, new object[m.GetParameters().Length]);
            return StartCoroutine(routine, methodName);
        }
        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!CanStartCoroutine()) return null;
            var c = new Coroutine(this, routine, methodName);
            m_Coroutines.Add(c);
            c.Step();
            return c;
        }
        bool CanStartCoroutine()
        {
            if (m_GameObject != null && m_GameObject.activeInHierarchy && !m_Destroyed) return true;
            Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!", this);
            return false;
        }

        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_Routine == routine) c.Stop(); }
        public void StopCoroutine(string methodName) { foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_MethodName == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop(); }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            EngineHost.CallMessage(so, "Awake");
            EngineHost.CallMessage(so, "OnEnable");
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(className);
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            }
            return null;
        }
    }

    // The host calls this on a state change, as Unity's animator does.
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
