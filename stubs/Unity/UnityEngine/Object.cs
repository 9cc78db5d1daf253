// Stand-in for the Unity engine (UnityEngine): only the members the client scripts call; no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and converts to false,
    /// as in the engine.
    /// </summary>
    public class Object
    {
        string mName = string.Empty;
        internal bool destroyed;

        /// <summary>The object's name; a component's name is its GameObject's name.</summary>
        public virtual string name { get { return mName; } set { mName = value; } }

        /// <summary>Destroys a GameObject with its children, or removes a single component. Takes effect at once.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) obj.DestroyNow();
        }

        internal virtual void DestroyNow() { destroyed = true; }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>False for null and for destroyed objects.</summary>
        public static implicit operator bool(Object obj) { return !IsNull(obj); }

        public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name; }
    }

    /// <summary>A part attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject owner;

        /// <summary>The GameObject this component is attached to.</summary>
        public GameObject gameObject { get { return owner; } }

        /// <summary>The Transform of the GameObject.</summary>
        public Transform transform { get { return owner.transform; } }

        /// <summary>Forwards to the GameObject's name.</summary>
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        /// <summary>Calls the named method on every MonoBehaviour of the GameObject; logs an error when none has it.</summary>
        public void SendMessage(string methodName) { owner.SendMessage(methodName, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform) { owner.DestroyNow(); return; }
            EngineLoop.Retire(this);
            owner.components.Remove(this);
            destroyed = true;
        }
    }

    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        [SerializeField] bool mEnabled = true;

        /// <summary>Switching a MonoBehaviour on or off in an active GameObject calls OnEnable or OnDisable.</summary>
        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                var mb = this as MonoBehaviour;
                if (mb != null && owner != null && owner.activeInHierarchy)
                {
                    if (value) EngineLoop.Activate(mb); else EngineLoop.Deactivate(mb, false);
                }
            }
        }
    }

    /// <summary>An object in the scene: a name, an active flag, a Transform and components.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        [SerializeField] internal bool mActive = true;
        readonly Transform mTransform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            mTransform = new Transform();
            mTransform.owner = this;
            components.Add(mTransform);
        }

        public Transform transform { get { return mTransform; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>The object's own active flag.</summary>
        public bool activeSelf { get { return mActive; } }

        /// <summary>Active itself and under active parents.</summary>
        public bool activeInHierarchy
        {
            get { return mActive && !destroyed && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Changing the flag calls Awake/OnEnable or OnDisable on the behaviours it turns on or off.</summary>
        public void SetActive(bool value)
        {
            if (mActive == value) return;
            bool was = activeInHierarchy;
            mActive = value;
            if (was != activeInHierarchy) Propagate(!was);
        }

        internal void Propagate(bool nowActive)
        {
            foreach (var c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || !mb.enabled) continue;
                if (nowActive) EngineLoop.Activate(mb); else EngineLoop.Deactivate(mb, true);
            }
            foreach (var child in mTransform.children.ToArray())
                if (child.gameObject.mActive) child.gameObject.Propagate(nowActive);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds a component; a MonoBehaviour gets Awake and OnEnable at once when the object is active.</summary>
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            var mb = c as MonoBehaviour;
            if (mb != null && activeInHierarchy) EngineLoop.Activate(mb);
            return c;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null) EngineLoop.Register(mb);
        }

        /// <summary>The first component that is a T (T may be an abstract or generic base).</summary>
        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        /// <summary>Calls the named method, public or not, on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && EngineLoop.Call(mb, methodName)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in mTransform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in components.ToArray())
            {
                EngineLoop.Retire(c);
                c.destroyed = true;
            }
            destroyed = true;
            mTransform.SetParent(null, false);
        }
    }

    /// <summary>Values for SendMessage.</summary>
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    /// <summary>Marks a private field as kept when a prefab is cloned.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>Hides a field from the inspector (no effect here).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    /// <summary>Names a component in the editor's menu (no effect here).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
