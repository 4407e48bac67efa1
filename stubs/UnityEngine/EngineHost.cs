// Stand-in for the Unity engine's player loop: the scene registry, lifecycle messages, frames, Destroy and Clear.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_MessageCache = new Dictionary<(Type, string), MethodInfo>();
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        static bool s_InFrame;
        internal static int s_EndOfFramePass;

        // Exceptions thrown by script messages and coroutines: logged and kept, as Unity logs them and goes on.
        public static readonly List<Exception> Exceptions = new List<Exception>();

        // ---- frames ----

        // One frame: Starts, FixedUpdate (once), Update, agents, coroutines, OnAnimatorIK,
        // LateUpdate, WaitForEndOfFrame coroutines, then the Destroys that are due.
        public static void RunFrame(float deltaTime)
        {
            if (s_InFrame) throw new InvalidOperationException("RunFrame called from inside a frame.");
            s_InFrame = true;
            try
            {
                Time.Advance(deltaTime);
                foreach (MonoBehaviour mb in Behaviours(false))
                {
                    if (mb.m_Started || !mb.m_Enabled || !mb.m_Awoken || !IsLive(mb)) continue;
                    mb.m_Started = true;
                    CallMessage(mb, "Start");
                }
                // FixedUpdate runs at most once per frame here, whenever timeScale is above zero.
                // Unity runs it once for each whole fixed time step that has built up, which can
                // be zero, one or several times in a frame.
                if (Time.timeScale > 0f)
                {
                    Time.s_InFixedStep = true;
                    try { CallOnStarted("FixedUpdate"); } finally { Time.s_InFixedStep = false; }
                }
                CallOnStarted("Update");
                foreach (GameObject go in Snapshot())
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (Component c in go.m_Components.ToArray())
                        if (!(c is MonoBehaviour) && !c.m_Destroyed && c.IsEnabledForMessages && go.activeInHierarchy) c.EngineUpdate();
                }
                foreach (MonoBehaviour mb in Behaviours(true))
                    foreach (Coroutine c in mb.m_Coroutines.ToArray())
                        if (c.Ready(false) && IsLive(mb)) c.Step();
                // OnAnimatorIK is called once per frame with layer index 0 on every started script
                // of an object whose Animator is enabled. Unity calls it for each animator layer
                // that has IK Pass turned on, and not at all when no layer has it.
                foreach (GameObject go in Snapshot())
                {
                    if (!go.activeInHierarchy) continue;
                    Animator animator = go.GetComponent<Animator>();
                    if (animator == null || !animator.enabled) continue;
                    foreach (Component c in go.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Started && mb.m_Enabled && IsLive(mb)) CallMessage(mb, "OnAnimatorIK", 0);
                }
                CallOnStarted("LateUpdate");
                s_EndOfFramePass++;
                foreach (MonoBehaviour mb in Behaviours(true))
                    foreach (Coroutine c in mb.m_Coroutines.ToArray())
                        if (c.Ready(true) && IsLive(mb)) c.Step();
                ProcessDestroys();
            }
            finally { s_InFrame = false; }
        }

        static bool IsLive(Component c) => !c.m_Destroyed && c.m_GameObject != null && c.m_GameObject.activeInHierarchy;

        static void CallOnStarted(string message)
        {
            foreach (MonoBehaviour mb in Behaviours(false))
                if (mb.m_Started && mb.m_Enabled && IsLive(mb)) CallMessage(mb, message);
        }

        // MonoBehaviours of active objects, snapshot taken now.
        static List<MonoBehaviour> Behaviours(bool includeDisabled)
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in Snapshot())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                    if (c is MonoBehaviour mb && (includeDisabled || mb.m_Enabled)) list.Add(mb);
            }
            return list;
        }

        // ---- scene registry ----

        internal static void Register(GameObject go) => s_Objects.Add(go);
        internal static List<GameObject> Snapshot() => new List<GameObject>(s_Objects);

        internal static List<Object> FindAll(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (GameObject go in s_Objects)
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) found.Add(c);
            }
            return found;
        }

        // ---- components and activation ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            go.CheckAlive();
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent: cannot add a component of type " + type, go);
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && !t.IsAbstract && go.GetComponent(t) == null) AddComponent(go, t);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (go.activeInHierarchy) AwakeAndEnable(c);
            return c;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
        }

        static void AwakeAndEnable(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour) CallMessage(c, "Awake");
            }
            if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            if (c is Behaviour b && b.m_Enabled && !b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = true;
                if (c is MonoBehaviour) CallMessage(c, "OnEnable");
            }
        }

        // The object has just become active in the hierarchy: Awake (first time) and OnEnable down the tree.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.m_Destroyed) AwakeAndEnable(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf && go.activeInHierarchy) Activate(child.m_GameObject);
        }

        // The object has just become inactive in the hierarchy: OnDisable down the tree, coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c is Behaviour b) DisableBehaviour(b);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        internal static void EnableBehaviour(Behaviour b)
        {
            if (!b.m_GameObject.activeInHierarchy || b.m_OnEnableCalled) return;
            AwakeAndEnable(b);
        }

        internal static void DisableBehaviour(Behaviour b)
        {
            if (!b.m_OnEnableCalled) return;
            b.m_OnEnableCalled = false;
            if (b is MonoBehaviour) CallMessage(b, "OnDisable");
        }

        // ---- messages ----

        // The method Unity would call for a message: found by name on the runtime type or a base, any access.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (s_MessageCache.TryGetValue((type, name), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t.Assembly != s_EngineAssembly && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    if (found == null || m.GetParameters().Length > found.GetParameters().Length) found = m;
                }
            }
            s_MessageCache[(type, name)] = found;
            return found;
        }

        // Calls the message on one object; true when the object has such a method.
        internal static bool CallMessage(Object target, string name, object arg = null)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null) return false;
            object[] args = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (arg != null && !pt.IsInstanceOfType(arg))
                {
                    Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the argument is a " + arg.GetType().Name + ", the method takes a " + pt.Name + ".", target);
                    return true;
                }
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try
            {
                object result = m.Invoke(target, args);
                // Any message whose method returns an IEnumerator is started as a coroutine here.
                // Unity does this only for some messages, such as Start.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { ReportException(e.InnerException ?? e, target); }
            return true;
        }

        internal static bool SendMessageTo(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour && !c.m_Destroyed) any |= CallMessage(c, name, value);
            return any;
        }

        internal static void ReportException(Exception e, Object context)
        {
            Exceptions.Add(e);
            Debug.LogException(e, context);
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            obj.m_DestroyPending = true;
            s_PendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + delay));
        }

        static void ProcessDestroys()
        {
            foreach (KeyValuePair<Object, double> p in s_PendingDestroys.ToArray())
            {
                if (p.Value > Time.timeAsDouble) continue;
                s_PendingDestroys.Remove(p);
                if (!p.Key.m_Destroyed) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t: Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.", t); break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so:
                    CallMessage(so, "OnDisable");
                    CallMessage(so, "OnDestroy");
                    so.m_Destroyed = true;
                    break;
                default: obj.m_Destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            var tree = new List<GameObject>();
            CollectTree(go, tree);
            if (go.activeInHierarchy) Deactivate(go);
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                        if (mb.m_Awoken && !mb.m_Destroyed) CallMessage(mb, "OnDestroy");
                    }
            go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
            go.m_Transform.m_Parent = null;
            foreach (GameObject g in tree)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
                s_Objects.Remove(g);
            }
        }

        static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) CollectTree(child.m_GameObject, tree);
        }

        /// <summary>
        /// A component is removed even when another component on the same object names its type in
        /// RequireComponent. Unity refuses that removal and logs an error.
        /// </summary>
        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b) DisableBehaviour(b);
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb.m_Awoken) CallMessage(mb, "OnDestroy");
            }
            c.m_GameObject?.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        // ---- reset ----

        // Destroys every object (OnDisable / OnDestroy run, their exceptions are dropped) and resets Time, Random,
        // RenderSettings, Resources, the scene name and the other static registries, so each test starts clean.
        public static void Clear()
        {
            foreach (GameObject go in Snapshot())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_PendingDestroys.Clear();
            s_EndOfFramePass = 0;
            s_InFrame = false;
            Exceptions.Clear();
            Time.Reset();
            Random.InitState(0);
            RenderSettings.Reset();
            Resources.Reset();
            SceneManagement.SceneManager.Reset();
            SystemInfo.Reset();
        }
    }

    /// <summary>
    /// Derives straight from Exception here. Unity's MissingReferenceException derives from
    /// SystemException, so a catch for SystemException does not catch this one.
    /// </summary>
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
