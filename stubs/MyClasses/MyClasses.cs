// Stand-in for the MyClasses screen framework: the screen manager with its scenes and popups, the
// pointer button, object look-ups, sprite loading, the sound device (it prints what it plays) and a
// coroutine runner. Only what src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace MyClasses
{
    public static class MyUtilities
    {
        /// <summary>The object at a path of names under root, or null.</summary>
        public static GameObject FindObject(GameObject root, string path)
        {
            var found = root.transform.Find(path);
            return found == null ? null : found.gameObject;
        }

        /// <summary>The first object of that name, depth first from root, inactive objects too.</summary>
        public static GameObject FindObjectInAllLayers(GameObject root, string name)
        {
            if (root.name == name) { return root; }
            foreach (Transform child in root.transform)
            {
                var found = FindObjectInAllLayers(child.gameObject, name);
                if (found != null) { return found; }
            }
            return null;
        }
    }

    public static class MyResourceManager
    {
        public static Sprite LoadSprite(string path, bool isCache = false) { return Resources.Load<Sprite>(path); }
    }

    public class MySoundManager
    {
        static MySoundManager s_Instance;
        public static MySoundManager Instance { get { return s_Instance ?? (s_Instance = new MySoundManager()); } }

        public bool IsEnableSFX = true;
        public float VolumeSFX = 1f;

        public void PlaySFX(string path, float delay = 0f)
        {
            if (IsEnableSFX) { Console.WriteLine("SFX: " + path); }
        }

        public void StopAllSFXs() { }
    }

    public static class MyCoroutiner
    {
        sealed class Runner : MonoBehaviour { }
        static Runner s_Runner;

        public static Coroutine Start(IEnumerator routine)
        {
            if (s_Runner == null) { s_Runner = new GameObject("MyCoroutiner").AddComponent<Runner>(); }
            return s_Runner.StartCoroutine(routine);
        }
    }
}

namespace MyClasses.UI
{
    public static class MyGameObjectExtension
    {
        public static GameObject FindObject(this GameObject root, string path) { return MyUtilities.FindObject(root, path); }
    }

    public class MyUGUIButton : MonoBehaviour, IPointerClickHandler
    {
        [Serializable] public class PointerEvent : UnityEvent<PointerEventData> { }
        public PointerEvent OnEventPointerClick = new PointerEvent();

        public void OnPointerClick(PointerEventData eventData) { OnEventPointerClick.Invoke(eventData); }
    }

    public abstract class MyUGUIBase
    {
        protected MyUGUIBase(Enum id, string prefabName) { ID = id; PrefabName = prefabName; }

        public Enum ID { get; private set; }
        public string PrefabName { get; private set; }
        public GameObject GameObject { get; internal set; }

        public virtual void OnUGUIInit() { }
        public virtual void OnUGUIEnter() { }
        public virtual bool OnUGUIVisible() { return true; }
        public virtual void OnUGUIUpdate(float deltaTime) { }
        public virtual void OnUGUIExit() { }
        public virtual bool OnUGUIInvisible() { return true; }
        public virtual void OnUGUIBackKey() { MyUGUIManager.Instance.Back(); }
    }

    public class MyUGUIScene : MyUGUIBase
    {
        public MyUGUIScene(Enum id, string prefabName, bool isInitWhenLoadScene, bool isHideHUD = false, float fadeInDuration = 0.5f, float fadeOutDuration = 0.5f)
            : base(id, prefabName) { }
    }

    public class MyUGUIPopup : MyUGUIBase
    {
        public MyUGUIPopup(Enum id, string prefabName, bool isFloat = false, bool isRepeatable = false)
            : base(id, prefabName) { }
    }

    public class MyUGUIManager : MonoBehaviour
    {
        public static MyUGUIManager Instance { get; private set; }

        readonly Dictionary<string, MyUGUIBase> m_Created = new Dictionary<string, MyUGUIBase>();
        readonly List<MyUGUIScene> m_History = new List<MyUGUIScene>();
        readonly List<MyUGUIPopup> m_Popups = new List<MyUGUIPopup>();

        public MyUGUIScene CurrentScene { get; private set; }
        /// <summary>The open popups, the top one last.</summary>
        public IReadOnlyList<MyUGUIPopup> Popups { get { return m_Popups; } }

        void Awake() { Instance = this; }

        void Update()
        {
            if (CurrentScene != null) { CurrentScene.OnUGUIUpdate(Time.deltaTime); }
            foreach (var popup in m_Popups.ToArray()) { popup.OnUGUIUpdate(Time.deltaTime); }
        }

        public void ShowScene(Enum id, bool isReload = false, bool isShowLoading = false, Action onLoaded = null, Action onEntered = null, Action onExited = null)
        {
            var scene = (MyUGUIScene)Get("Scenes", id);
            Enter(scene, true);
        }

        void Enter(MyUGUIScene scene, bool remember)
        {
            while (m_Popups.Count > 0) { Close(m_Popups[m_Popups.Count - 1]); }
            var old = CurrentScene;
            if (old != null)
            {
                Hide(old);
                if (remember) { m_History.Add(old); }
            }
            CurrentScene = scene;
            Show(scene);
        }

        public MyUGUIPopup ShowPopup(Enum id)
        {
            var popup = (MyUGUIPopup)Get("Popups", id);
            if (m_Popups.Contains(popup)) { Close(popup); }
            m_Popups.Add(popup);
            Show(popup);
            return popup;
        }

        /// <summary>Closes the top popup, or with none goes back to the previous scene.</summary>
        public void Back()
        {
            if (m_Popups.Count > 0) { Close(m_Popups[m_Popups.Count - 1]); return; }
            if (m_History.Count == 0) { return; }
            var previous = m_History[m_History.Count - 1];
            m_History.RemoveAt(m_History.Count - 1);
            Enter(previous, false);
        }

        /// <summary>The back key: the top popup's handler, else the scene's.</summary>
        public void BackKey()
        {
            if (m_Popups.Count > 0) { m_Popups[m_Popups.Count - 1].OnUGUIBackKey(); }
            else if (CurrentScene != null) { CurrentScene.OnUGUIBackKey(); }
        }

        void Close(MyUGUIPopup popup)
        {
            m_Popups.Remove(popup);
            Hide(popup);
        }

        static void Show(MyUGUIBase screen)
        {
            screen.GameObject.SetActive(true);
            screen.OnUGUIEnter();
            screen.OnUGUIVisible();
        }

        static void Hide(MyUGUIBase screen)
        {
            screen.OnUGUIExit();
            screen.OnUGUIInvisible();
            screen.GameObject.SetActive(false);
        }

        /// <summary>On an ID's first show: its class, its object from the view, and OnUGUIInit.</summary>
        MyUGUIBase Get(string folder, Enum id)
        {
            string name = id.ToString();
            if (m_Created.TryGetValue(folder + "/" + name, out var screen)) { return screen; }
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => t.Name == name && typeof(MyUGUIBase).IsAssignableFrom(t));
            var ctor = type.GetConstructors()[0];
            var args = ctor.GetParameters().Select((p, i) => i == 0 ? id : i == 1 ? (object)name
                : p.HasDefaultValue ? p.DefaultValue : Activator.CreateInstance(p.ParameterType)).ToArray();
            screen = (MyUGUIBase)ctor.Invoke(args);
            var prefab = Resources.Load<GameObject>(folder + "/" + name);
            if (prefab == null) { throw new InvalidOperationException("no view " + folder + "/" + name); }
            prefab.m_ActiveSelf = false;
            var go = UnityEngine.Object.Instantiate(prefab);
            go.name = name;
            screen.GameObject = go;
            m_Created[folder + "/" + name] = screen;
            screen.OnUGUIInit();
            return screen;
        }
    }
}
