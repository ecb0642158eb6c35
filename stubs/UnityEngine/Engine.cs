// Stand-in for Unity's player loop, headless: the live behaviours, Awake and Start, and the frame
// step (FixedUpdate and WaitForFixedUpdate coroutines, then Update, due Invokes and coroutines,
// then LateUpdate) in fixed steps of Time.fixedDeltaTime. The host (example/) calls Tick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Exceptions thrown by game code, which Unity logs and goes on past.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static IEnumerable<MonoBehaviour> Behaviours() { return s_Behaviours.ToArray(); }

        /// <summary>Forgets every object and timer, as a new start of the player does.</summary>
        public static void Reset()
        {
            foreach (var mb in s_Behaviours.ToArray()) { mb.m_Destroyed = true; }
            s_Behaviours.Clear();
            Errors.Clear();
            Time.time = 0f;
            Input.s_MouseUp = false;
            Application.isQuitting = false;
            Resources.ClearCache();
            PlayerPrefs.Reload();
        }

        internal static void Register(Component comp)
        {
            if (comp is MonoBehaviour mb && !comp.gameObject.isAsset) { s_Behaviours.Add(mb); }
        }

        internal static void Unregister(Component comp)
        {
            if (comp is MonoBehaviour mb)
            {
                s_Behaviours.Remove(mb);
                mb.m_Coroutines.Clear();
                mb.m_Invokes.Clear();
            }
        }

        internal static void Awake(Component comp)
        {
            if (comp is MonoBehaviour mb && !mb.m_Awoken && !mb.gameObject.isAsset)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
        }

        /// <summary>Awakes or stops what an object's change of activeInHierarchy reaches.</summary>
        internal static void ActiveChanged(GameObject root, bool wasActive)
        {
            bool isActive = root.activeInHierarchy;
            if (!wasActive && isActive) { Activate(root); }
            if (wasActive && !isActive) { Deactivate(root); }
        }

        /// <summary>
        /// Unity calls OnEnable after Awake when a behaviour becomes active; this stub calls Awake
        /// only, and once per behaviour.
        /// </summary>
        internal static void Activate(GameObject root)
        {
            foreach (var go in root.SelfAndDescendants().Where(g => g.activeInHierarchy).ToList())
            {
                foreach (var c in go.m_Components.ToArray()) { Awake(c); }
            }
        }

        /// <summary>
        /// Unity also calls OnDisable on every enabled behaviour that goes inactive; this stub only
        /// stops their coroutines.
        /// </summary>
        static void Deactivate(GameObject root)
        {
            foreach (var go in root.SelfAndDescendants())
            {
                foreach (var c in go.m_Components.OfType<MonoBehaviour>()) { c.StopAllCoroutines(); }
            }
        }

        /// <summary>Calls a method by name, non-public ones too; false when there is none.</summary>
        internal static bool Call(MonoBehaviour mb, string method)
        {
            var type = mb.GetType();
            if (!s_Methods.TryGetValue((type, method), out var info))
            {
                for (var t = type; t != null && info == null; t = t.BaseType)
                {
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_Methods[(type, method)] = info;
            }
            if (info == null) { return false; }
            Guard(() => info.Invoke(mb, null));
            return true;
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Errors.Add(inner);
                Console.Error.WriteLine(inner);
            }
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        /// <summary>Advances game time by whole fixed steps.</summary>
        public static void Tick(float seconds)
        {
            // Unity's frames vary in length and run FixedUpdate zero or more times; here every
            // frame is one fixed step with one FixedUpdate, and the seconds round to whole steps,
            // at least one: at a 0.02 step, 0.1 gives 5 frames and 0 gives 1.
            int steps = Math.Max(1, (int)Math.Round(seconds / Time.fixedDeltaTime));
            for (int i = 0; i < steps && !Application.isQuitting; i++) { Frame(); }
        }

        static void Frame()
        {
            Time.time += Time.fixedDeltaTime;
            var all = s_Behaviours.ToArray();
            foreach (var mb in all)
            {
                if (Runs(mb) && !mb.m_Started) { mb.m_Started = true; Call(mb, "Start"); }
            }
            foreach (var mb in all) { if (Runs(mb)) { Call(mb, "FixedUpdate"); } }
            Resume(all, co => co.m_Wait is WaitForFixedUpdate);
            foreach (var mb in all) { if (Runs(mb)) { Call(mb, "Update"); } }
            foreach (var mb in all)
            {
                if (mb.m_Destroyed) { continue; }
                foreach (var inv in mb.m_Invokes.Where(i => i.Value <= Time.time + 1e-4f).ToList())
                {
                    if (!mb.m_Invokes.Remove(inv)) { continue; }
                    if (!Call(mb, inv.Key)) { Debug.Log("Trying to Invoke method: " + mb.GetType().Name + "." + inv.Key + " couldn't be called."); }
                }
            }
            Resume(all, co => !(co.m_Wait is WaitForFixedUpdate) && co.m_WaitUntil <= Time.time + 1e-4f);
            foreach (var mb in all) { if (Runs(mb)) { Call(mb, "LateUpdate"); } }
            Input.s_MouseUp = false;
        }

        static void Resume(MonoBehaviour[] all, Func<Coroutine, bool> due)
        {
            foreach (var mb in all)
            {
                foreach (var co in mb.m_Coroutines.ToArray())
                {
                    if (mb.m_Destroyed || co.m_Done || !due(co)) { continue; }
                    Step(co);
                }
                mb.m_Coroutines.RemoveAll(c => c.m_Done);
            }
        }

        /// <summary>Runs a coroutine to its next wait.</summary>
        internal static void Step(Coroutine co)
        {
            Guard(() =>
            {
                while (co.m_Stack.Count > 0 && !co.m_Done)
                {
                    var top = co.m_Stack.Peek();
                    if (!top.MoveNext()) { co.m_Stack.Pop(); continue; }
                    var wait = top.Current;
                    if (wait is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                    co.m_Wait = wait;
                    // Unity resumes WaitForEndOfFrame at the end of the same frame; this stub
                    // resumes it, like null, one step later in the next frame's coroutine pass.
                    co.m_WaitUntil = wait is WaitForSeconds w ? Time.time + w.m_Seconds : Time.time + Time.fixedDeltaTime;
                    return;
                }
                co.m_Done = true;
            });
            if (!co.m_Done && co.m_Stack.Count == 0) { co.m_Done = true; }
        }
    }
}
