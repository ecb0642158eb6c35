// Stand-in for the rest of UnityEngine that src/ calls: Time, Debug, Application, Screen, Input,
// Camera, PlayerPrefs (a file under persistentDataPath), yield instructions, assets, Animator and
// the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// This is a writable field here, while Unity's Time.time is read-only and advanced by the
        /// engine.
        /// </summary>
        public static float time;
        /// <summary>
        /// This is always the fixed step, while Unity's deltaTime is the length of the last frame.
        /// </summary>
        public static float deltaTime { get { return fixedDeltaTime; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        /// <summary>The environment variable that sets the folder for saved data.</summary>
        public const string DataFolderVariable = "DOMINOES_DATA";
        public static bool isQuitting;
        public static string identifier { get { return "com.example.dominoes"; } }

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(DataFolderVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dominoes");
                }
                return path;
            }
        }

        /// <summary>Ends the host once the current command is done, not at once.</summary>
        public static void Quit() { isQuitting = true; }
        /// <summary>
        /// This only prints the address, while Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen { public static int sleepTimeout; }

    public static class Input
    {
        internal static bool s_MouseUp;
        /// <summary>The host lets the pointer go during the next frame.</summary>
        public static void ReleaseMouse() { s_MouseUp = true; }
        /// <summary>
        /// Buttons other than 0 always give false here, while Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This is always null here, while Unity returns the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main { get { return null; } }
    }

    public class YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class Sprite : Object
    {
        /// <summary>Where it was loaded from; the host prints it, as styles share file names.</summary>
        public string path { get; internal set; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class CanvasRenderer : Component { }

    /// <summary>
    /// This only records the calls and plays no animation, unlike Unity's Animator.
    /// </summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly List<string> triggers = new List<string>();
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetTrigger(string name) { triggers.Add(name); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    /// <summary>Keys and values in a file under persistentDataPath, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            int eq = line.IndexOf('=');
                            if (eq > 0) { s_Values[line.Substring(0, eq)] = Unescape(line.Substring(eq + 1)); }
                        }
                    }
                }
                return s_Values;
            }
        }

        internal static void Reload() { s_Values = null; }

        static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\\\", "\\"); }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n"); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) ? v : defaultValue;
        }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) { Save(); } }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "=" + Escape(kv.Value)));
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace DG.Tweening
{
    /// <summary>Stand-in for the tweening library's namespace, which src/ names and calls nothing of.</summary>
    public static class DOTween { }
}
