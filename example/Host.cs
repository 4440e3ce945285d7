// Does Unity's part for the example and the tests: loads the scene, runs the frames, delivers taps,
// typed text and keys the way a player's would reach the game, and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    private readonly TextWriter output;

    public Host(TextWriter output)
    {
        this.output = output;
    }

    public bool Ended
    {
        get { return EngineHost.QuitRequested; }
    }

    /// <summary>
    /// Loads the scene as a start of the app does: everything wired, then Awake, Start and the
    /// focus that the app gets at launch.
    /// </summary>
    public void Start()
    {
        EngineHost.Reset();
        EngineHost.BeginLoad();
        Scene.Build();
        EngineHost.EndLoad();
        EngineHost.Frame();
        EngineHost.Focus(true);
    }

    /// <summary>
    /// Runs one command line; returns what it printed.
    /// </summary>
    public string Run(string line)
    {
        var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return string.Empty;
        }
        string result = string.Empty;
        switch (parts[0])
        {
            case "wait":
                Wait(float.Parse(parts[1], CultureInfo.InvariantCulture));
                break;
            case "click":
                result = Click(parts[1]);
                break;
            case "type":
                result = Type(parts[1], parts.Length > 2 ? parts[2] : string.Empty);
                break;
            case "key":
                Key(parts[1]);
                break;
            case "focus":
                EngineHost.Focus(true);
                EngineHost.Frame();
                break;
            case "screen":
                result = Screen();
                break;
            case "quit":
                EngineHost.QuitRequested = true;
                break;
            default:
                result = "unknown command: " + parts[0];
                break;
        }
        if (result.Length > 0)
        {
            output.WriteLine(result);
        }
        return result;
    }

    public void Wait(float seconds)
    {
        int frames = (int)Math.Round(seconds / Time.deltaTime);
        for (int i = 0; i < frames && !Ended; i++)
        {
            EngineHost.Frame();
        }
    }

    /// <summary>
    /// A tap: it reaches the button only where a player's would. Returns "tapped PATH" or why not.
    /// </summary>
    public string Click(string path)
    {
        var target = Find(path);
        var button = target == null ? null : target.GetComponent<Button>();
        var miss = Unreachable(target, button, DrawOrder());
        if (miss != null)
        {
            return string.Format("tap missed {0}: {1}", path, miss);
        }
        button.onClick.Invoke();
        EngineHost.Frame();
        return "tapped " + path;
    }

    /// <summary>
    /// Types into an input field and ends the edit.
    /// </summary>
    public string Type(string path, string text)
    {
        var target = Find(path);
        var field = target == null ? null : target.GetComponent<InputField>();
        if (field == null || !target.activeInHierarchy)
        {
            return "no input field shown at " + path;
        }
        field.text = text;
        field.onEndEdit.Invoke(text);
        EngineHost.Frame();
        return "typed " + path;
    }

    public void Key(string key)
    {
        EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), key, true));
        EngineHost.Frame();
    }

    /// <summary>
    /// The active texts, images with art, input fields and tappable buttons, in draw order.
    /// </summary>
    public string Screen()
    {
        var lines = new List<string>();
        var order = DrawOrder();
        foreach (var go in order.Where(Shown))
        {
            var path = PathOf(go);
            var text = go.GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(text.text))
            {
                lines.Add(string.Format("text   {0}: {1}", path, text.text.Replace(Environment.NewLine, " | ").Replace("\n", " | ")));
            }
            var image = go.GetComponent<Image>();
            if (image != null && image.sprite != null)
            {
                lines.Add(string.Format("image  {0}: {1}", path, image.sprite.name));
            }
            var field = go.GetComponent<InputField>();
            if (field != null)
            {
                lines.Add(string.Format("input  {0}: {1}", path, field.text));
            }
            var button = go.GetComponent<Button>();
            if (button != null && Unreachable(go, button, order) == null)
            {
                lines.Add("button " + path);
            }
        }
        return string.Join(Environment.NewLine, lines);
    }

    private string Unreachable(GameObject target, Button button, List<GameObject> order)
    {
        if (button == null)
        {
            return "no button there";
        }
        if (!Scene.Canvas.GetComponent<GraphicRaycaster>().enabled)
        {
            return "touch is not enabled yet";
        }
        if (!Shown(target))
        {
            return "not shown";
        }
        if (!button.interactable || target.GetComponentsInParent<CanvasGroup>().Any(group => !group.interactable))
        {
            return "not interactable";
        }
        int index = order.IndexOf(target);
        foreach (var blocker in Scene.Blockers)
        {
            if (Shown(blocker) && order.IndexOf(blocker) > index && !target.transform.IsChildOf(blocker.transform))
            {
                return "covered by " + PathOf(blocker);
            }
        }
        return null;
    }

    /// <summary>
    /// Active, and not shrunk to nothing by a fade or a hide that scales it to zero.
    /// </summary>
    private static bool Shown(GameObject go)
    {
        if (!go.activeInHierarchy)
        {
            return false;
        }
        for (var node = go.transform; node != null; node = node.parent)
        {
            if (node.localScale.x == 0 || node.localScale.y == 0)
            {
                return false;
            }
        }
        return true;
    }

    private static List<GameObject> DrawOrder()
    {
        var list = new List<GameObject>();
        foreach (var root in EngineHost.Roots)
        {
            Walk(root.transform, list);
        }
        return list;
    }

    private static void Walk(Transform node, List<GameObject> list)
    {
        list.Add(node.gameObject);
        for (int i = 0; i < node.childCount; i++)
        {
            Walk(node.GetChild(i), list);
        }
    }

    /// <summary>
    /// Names joined by '/', siblings of one name told apart by [index] among them.
    /// </summary>
    public static string PathOf(GameObject go)
    {
        var names = new List<string>();
        for (var node = go.transform; node != null; node = node.parent)
        {
            names.Insert(0, NameOf(node));
        }
        return string.Join("/", names);
    }

    private static string NameOf(Transform node)
    {
        var siblings = node.parent == null
            ? EngineHost.Roots.Select(root => root.transform).ToList()
            : Enumerable.Range(0, node.parent.childCount).Select(i => node.parent.GetChild(i)).ToList();
        var same = siblings.Where(sibling => sibling.name == node.name).ToList();
        return same.Count > 1 ? string.Format("{0}[{1}]", node.name, same.IndexOf(node)) : node.name;
    }

    public static GameObject Find(string path)
    {
        return DrawOrder().FirstOrDefault(go => PathOf(go) == path);
    }
}
