// The host: Unity's part and no more. It starts the game as Unity's player would, runs its frames
// and turns typed commands into pointer events, the back key and time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Host
{
    const float Frame = 0.02f;

    /// <summary>Forgets any earlier run, creates the screen manager and shows the loading screen.</summary>
    public static Host Start()
    {
        Engine.Reset();
        new GameObject("MyUGUIManager").AddComponent<MyUGUIManager>();
        MyUGUIManager.Instance.ShowScene(ESceneID.LoadingScene);
        return new Host();
    }

    public bool IsQuitting { get { return Application.isQuitting; } }

    /// <summary>Runs one command line; see the README for the commands.</summary>
    public void Run(string line)
    {
        var words = line.Trim().Split(new[] { ' ' }, 2);
        var rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0])
        {
            case "": return;
            case "click": Click(rest); break;
            case "drag": Drag(rest); break;
            case "back": MyUGUIManager.Instance.BackKey(); Engine.Tick(Frame); break;
            case "wait": Engine.Tick(float.Parse(rest, CultureInfo.InvariantCulture)); break;
            case "show": Console.Write(Show()); break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
    }

    void Click(string name)
    {
        var target = Find(name);
        if (target == null) { Console.WriteLine("not shown: " + name); return; }
        var data = new PointerEventData { position = target.transform.position };
        if (ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler) == null)
        {
            Console.WriteLine("nothing to click at " + name);
        }
        Engine.Tick(Frame);
    }

    /// <summary>"NAME" or "NAME ONTO", where both are names without spaces or paths in quotes.</summary>
    void Drag(string names)
    {
        var parts = Split(names);
        var tile = Find(parts[0]);
        if (tile == null) { Console.WriteLine("not shown: " + parts[0]); return; }
        GameObject onto = parts.Count > 1 ? Find(parts[1]) : Roots().Last().SelfAndChildren().FirstOrDefault(g => g.GetComponent<IDropHandler>() != null);
        if (onto == null) { Console.WriteLine("nowhere to drop"); return; }
        var data = new PointerEventData { position = onto.transform.position };
        ExecuteEvents.ExecuteHierarchy(tile, data, ExecuteEvents.beginDragHandler);
        ExecuteEvents.ExecuteHierarchy(tile, data, ExecuteEvents.dragHandler);
        ExecuteEvents.ExecuteHierarchy(onto, data, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.ExecuteHierarchy(onto, data, ExecuteEvents.dropHandler);
        ExecuteEvents.ExecuteHierarchy(tile, data, ExecuteEvents.endDragHandler);
        Input.ReleaseMouse();
        Engine.Tick(Frame);
    }

    static List<string> Split(string text)
    {
        var parts = new List<string>();
        for (int i = 0; i < text.Length;)
        {
            if (text[i] == ' ') { i++; continue; }
            bool quoted = text[i] == '"';
            int end = quoted ? text.IndexOf('"', i + 1) : text.IndexOf(' ', i);
            if (end < 0) { end = text.Length; }
            parts.Add(text.Substring(quoted ? i + 1 : i, end - (quoted ? i + 1 : i)));
            i = end + 1;
        }
        return parts;
    }

    /// <summary>The shown scene, then the open popups, the top one last.</summary>
    static List<GameObject> Roots()
    {
        var ui = MyUGUIManager.Instance;
        var roots = new List<GameObject>();
        if (ui.CurrentScene != null) { roots.Add(ui.CurrentScene.GameObject); }
        roots.AddRange(ui.Popups.Select(p => p.GameObject));
        return roots;
    }

    /// <summary>The shown, active object of that name or path, the top popup first.</summary>
    public static GameObject Find(string name)
    {
        foreach (var root in Enumerable.Reverse(Roots()))
        {
            var byPath = root.transform.Find(name);
            if (byPath != null && byPath.gameObject.activeInHierarchy) { return byPath.gameObject; }
            var byName = root.SelfAndChildren().FirstOrDefault(g => g.name == name);
            if (byName != null) { return byName; }
        }
        return null;
    }

    /// <summary>Each active object of the shown screens, indented under its parent.</summary>
    public static string Show()
    {
        var text = new System.Text.StringBuilder();
        foreach (var root in Roots()) { Show(root.transform, 0, text); }
        return text.ToString();
    }

    static void Show(Transform t, int depth, System.Text.StringBuilder text)
    {
        if (!t.gameObject.activeInHierarchy) { return; }
        text.Append(' ', depth * 2).Append(t.name);
        var label = t.GetComponent<Text>();
        if (label != null && label.text.Length > 0) { text.Append(": \"").Append(label.text.Replace("\n", "\\n")).Append('"'); }
        var image = t.GetComponent<Image>();
        if (image != null && image.sprite != null) { text.Append(" [").Append(image.sprite.path).Append(']'); }
        var toggle = t.GetComponent<Toggle>();
        if (toggle != null) { text.Append(toggle.isOn ? " (on)" : " (off)"); }
        text.AppendLine();
        foreach (Transform child in t) { Show(child, depth + 1, text); }
    }
}

static class GameObjectWalk
{
    /// <summary>The object and its active descendants, depth first.</summary>
    public static IEnumerable<GameObject> SelfAndChildren(this GameObject root)
    {
        if (!root.activeInHierarchy) { yield break; }
        yield return root;
        foreach (Transform child in root.transform)
        {
            foreach (var go in child.gameObject.SelfAndChildren()) { yield return go; }
        }
    }
}
