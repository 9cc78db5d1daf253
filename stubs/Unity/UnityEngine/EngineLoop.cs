// Stand-in for the Unity engine (UnityEngine): the frame loop that the engine runs, here driven by a host program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The engine's player loop. A host program calls <see cref="RunFrame"/> repeatedly; each frame
    /// starts new behaviours, then runs FixedUpdate, Update, due Invokes, coroutines, LateUpdate and
    /// OnGUI. Message methods are found by name, public or not, with or without their parameter.
    /// </summary>
    public static class EngineLoop
    {
        internal struct Invocation { public MonoBehaviour target; public string method; public float due; }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int fixedCount;
        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();

        /// <summary>Set by Application.Quit; the host stops calling RunFrame.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>Runs one frame.</summary>
        public static void RunFrame()
        {
            Time.NextFrame();
            foreach (var mb in behaviours.ToArray())
            {
                if (!mb.live || mb.started) continue;
                mb.started = true;
                object result;
                Call(mb, "Start", null, false, out result);
                var routine = result as IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            }
            fixedCount++;
            Broadcast("FixedUpdate");
            RunCoroutines(true);
            Broadcast("Update");
            foreach (var i in invokes.ToArray())
            {
                if (i.due > Time.time) continue;
                invokes.Remove(i);
                if (!i.target.destroyed) Call(i.target, i.method);
            }
            RunCoroutines(false);
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
        }

        /// <summary>Sends OnApplicationQuit to every behaviour and sets <see cref="QuitRequested"/>.</summary>
        internal static void Quit()
        {
            QuitRequested = true;
            foreach (var mb in behaviours.ToArray()) Call(mb, "OnApplicationQuit");
        }

        static void Broadcast(string method)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.live && mb.started) Call(mb, method);
        }

        static void RunCoroutines(bool fixedPhase)
        {
            foreach (var co in coroutines.ToArray())
                if (co.Ready(fixedPhase)) co.Step();
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }

        /// <summary>Awake once, then OnEnable.</summary>
        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.live || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) return;
            mb.live = true;
            Call(mb, "OnEnable");
        }

        /// <summary>OnDisable; a deactivated GameObject also stops its coroutines.</summary>
        internal static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
        {
            if (stopCoroutines) StopCoroutines(mb);
            if (!mb.live) return;
            mb.live = false;
            Call(mb, "OnDisable");
        }

        /// <summary>Takes a destroyed component out of the loop.</summary>
        internal static void Retire(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            Deactivate(mb, true);
            Call(mb, "OnDestroy");
            behaviours.Remove(mb);
            invokes.RemoveAll(i => i.target == mb);
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in coroutines) if (co.owner == mb) co.done = true;
        }

        internal static bool Call(MonoBehaviour mb, string method)
        {
            object result;
            return Call(mb, method, null, false, out result);
        }

        /// <summary>
        /// Calls the named method of the behaviour's class or its bases. With an argument, a
        /// one-parameter method that takes it is preferred; a parameterless one is called otherwise.
        /// Exceptions are logged, as the engine does.
        /// </summary>
        internal static bool Call(MonoBehaviour mb, string method, object arg, bool hasArg, out object result)
        {
            result = null;
            MethodInfo pick = null;
            foreach (var m in Find(mb.GetType(), method))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0 && pick == null) pick = m;
                if (ps.Length == 1 && hasArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { pick = m; break; }
            }
            if (pick == null) return false;
            try { result = pick.Invoke(mb, pick.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            return true;
        }

        static MethodInfo[] Find(Type type, string method)
        {
            string key = type.AssemblyQualifiedName + ":" + method;
            MethodInfo[] found;
            lock (methodCache)
            {
                if (methodCache.TryGetValue(key, out found)) return found;
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == method && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) list.Add(m);
                methodCache[key] = found = list.ToArray();
            }
            return found;
        }

        /// <summary>
        /// Copies a GameObject with its children and components under a parent, as the engine
        /// instantiates prefabs: public and [SerializeField] fields are copied, references to objects
        /// inside the copied hierarchy point to their copies, [Serializable] objects, arrays and
        /// lists are copied deeply. The copy keeps the original's active flag.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CloneTree(original, map, pairs);
            foreach (var p in pairs)
                for (var t = p.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Kept(f)) f.SetValue(p.Value, CopyValue(f.GetValue(p.Key), map));
            copy.transform.SetParent(parent, false);
            if (copy.activeInHierarchy) copy.Propagate(true);
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localScale = src.transform.localScale;
            go.transform.localEulerAngles = src.transform.localEulerAngles;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (var child in src.transform.children)
                CloneTree(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            go.mActive = src.activeSelf;
            return go;
        }

        static bool Kept(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            var o = v as Object;
            if (o != null) { Object c; return map.TryGetValue(o, out c) ? c : o; }
            if (v == null || v is string || v.GetType().IsValueType) return v;
            var array = v as Array;
            if (array != null)
            {
                var a = (Array)array.Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
                return a;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) list.Add(CopyValue(item, map));
                return list;
            }
            if (!type.IsSerializable || typeof(Delegate).IsAssignableFrom(type)) return v;
            var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Kept(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
            return copy;
        }
    }
}
