// Stand-in for UnityEngine's object model, headless: Object, GameObject, Component, Behaviour and
// MonoBehaviour with their life cycle, Invoke and coroutines. Only what src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = string.Empty;
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) { return IsNull(a) && IsNull(b); }
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object Instantiate(Object original)
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            GameObject copy = Serializer.CloneTree(source);
            if (original is Component comp)
            {
                return copy.GetComponent(comp.GetType());
            }
            return copy;
        }

        /// <summary>
        /// Destroys at once, as DestroyImmediate does; Unity's Destroy waits until the end of the
        /// current frame.
        /// </summary>
        public static void Destroy(Object obj) { DestroyImmediate(obj); }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) { return; }
            if (obj is Component comp) { comp.gameObject.RemoveComponent(comp); return; }
            ((GameObject)obj).DestroyTree();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var mb in Engine.Behaviours())
            {
                if (mb is T t && mb.gameObject.activeInHierarchy) { return t; }
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        /// <summary>A prefab loaded by Resources: never awakened nor updated.</summary>
        internal bool m_IsAsset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // Every new object gets a RectTransform here, while Unity gives a new GameObject a
            // plain Transform.
            AddComponent<RectTransform>();
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed) { return false; }
                var parent = transform.parent;
                return parent == null ? !m_IsAsset : parent.gameObject.activeInHierarchy;
            }
        }

        internal bool isAsset
        {
            get { var parent = transform.parent; return parent == null ? m_IsAsset : parent.gameObject.isAsset; }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) { return; }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.m_GameObject = this;
            m_Components.Add(comp);
            Serializer.FillDefaults(comp);
            Engine.Register(comp);
            if (activeInHierarchy) { Engine.Awake(comp); }
            return comp;
        }

        internal void RemoveComponent(Component comp)
        {
            m_Components.Remove(comp);
            Engine.Unregister(comp);
            comp.m_Destroyed = true;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) { if (type.IsInstanceOfType(c)) { return c; } }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            // This object itself is searched even when it is inactive; Unity's
            // GetComponentInChildren returns components only from active objects.
            var found = GetComponent<T>();
            if (found != null) { return found; }
            foreach (Transform child in transform.m_Children)
            {
                if (!child.gameObject.m_ActiveSelf) { continue; }
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) { return found; }
            }
            return default(T);
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in transform.m_Children.ToArray())
            {
                foreach (var go in child.gameObject.SelfAndDescendants()) { yield return go; }
            }
        }

        internal void DestroyTree()
        {
            transform.SetParent(null, false);
            foreach (var go in SelfAndDescendants().ToList())
            {
                foreach (var c in go.m_Components.ToArray()) { Engine.Unregister(c); c.m_Destroyed = true; }
                go.m_Destroyed = true;
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so changing it runs nothing, while in Unity setting enabled on a
        /// MonoBehaviour calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly IEnumerator m_Root;
        internal object m_Wait;
        internal float m_WaitUntil;
        internal bool m_Done;
        internal Coroutine(IEnumerator root) { m_Root = root; m_Stack.Push(root); }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal readonly List<KeyValuePair<string, float>> m_Invokes = new List<KeyValuePair<string, float>>();

        public void Invoke(string methodName, float time)
        {
            m_Invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time));
        }

        public void CancelInvoke() { m_Invokes.Clear(); }
        public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(i => i.Key == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(routine);
            m_Coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in m_Coroutines) { if (co.m_Root == routine) { co.m_Done = true; } }
            m_Coroutines.RemoveAll(co => co.m_Done);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) { routine.m_Done = true; m_Coroutines.Remove(routine); }
        }

        public void StopAllCoroutines()
        {
            foreach (var co in m_Coroutines) { co.m_Done = true; }
            m_Coroutines.Clear();
        }
    }
}
