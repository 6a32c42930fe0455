// Stand-in for the game engine's player: boots the first scene (EmptyScene), runs the frame loop,
// and turns typed commands from standard input into taps, button presses and keys (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

public static class Program
{
    const float SettleSeconds = 0.5f;
    static GameObject hovered;

    static System.IO.TextWriter output = Console.Out;

    public static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Boot(args.Length > 0 ? args[0] : null);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) Console.Write(Execute(line));
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>Boots EmptyScene, or opens the named scene directly, and runs a second of frames.</summary>
    public static void Boot(string scene = null)
    {
        hovered = null;
        if (scene != null) Scene.ChangeTo(scene, null);
        else Application.LoadLevel(nameof(EmptyScene));
        Run(1f);
    }

    /// <summary>Runs one typed command and gives back what it prints.</summary>
    public static string Execute(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return "";
        output = new System.IO.StringWriter();
        try
        {
            Execute(words[0].ToLowerInvariant(), words.Skip(1).ToArray());
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            output.WriteLine("? " + e.Message);
        }
        return output.ToString();
    }

    static void Execute(string command, string[] a)
    {
        switch (command)
        {
            case "show": Show(); return;
            case "wait": Run(float.Parse(a[0], CultureInfo.InvariantCulture)); return;
            case "quit": Application.Quit(); return;
            case "click": Click(a[0], a.Length > 1 ? a[1] : null); break;
            case "tap": Tap(Find(string.Join(" ", a)), 0); break;
            case "rtap": Tap(Find(string.Join(" ", a)), 1); break;
            case "hover": Hover(Find(string.Join(" ", a))); break;
            case "key":
                Input.Press(Key(a[0]));
                Frame();
                Input.Release(Key(a[0]));
                break;
            case "hold": Input.Press(Key(a[0])); break;
            case "release": Input.Release(Key(a[0])); break;
            case "scroll": Input.Scroll(float.Parse(a[0], CultureInfo.InvariantCulture)); break;
            case "mouse": Input.mousePosition = new Vector3(float.Parse(a[0], CultureInfo.InvariantCulture), float.Parse(a[1], CultureInfo.InvariantCulture)); break;
            default: output.WriteLine("? unknown command " + command); return;
        }
        Frame();
        Run(SettleSeconds);
    }

    static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);

    static void Frame()
    {
        // Only the object last set by hover or rtap gets OnMouseOver, every frame and wherever the
        // pointer is. Unity sends it to the collider under the pointer.
        if (hovered != null) hovered.SendMessage("OnMouseOver", null, SendMessageOptions.DontRequireReceiver);
        Engine.Frame();
    }

    static void Run(float seconds)
    {
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Time.deltaTime));
        for (int i = 0; i < frames && !Engine.QuitRequested; i++) Frame();
    }

    static IEnumerable<GameObject> VisibleRoots() =>
        Engine.Roots.Where(g => g.activeInHierarchy && (g.hideFlags & HideFlags.HideInHierarchy) == 0).ToList();

    /// <summary>Each child's name, with #k added for the k-th later sibling of the same name.</summary>
    static IEnumerable<(GameObject obj, string name)> Children(GameObject g)
    {
        var seen = new Dictionary<string, int>();
        foreach (Transform t in g.transform)
        {
            seen.TryGetValue(t.name, out int k);
            seen[t.name] = k + 1;
            yield return (t.gameObject, k == 0 ? t.name : t.name + "#" + k);
        }
    }

    static void Show()
    {
        foreach (var root in VisibleRoots())
        {
            output.WriteLine("== " + root.name);
            ShowTree(root, root.name);
        }
    }

    static void ShowTree(GameObject g, string path)
    {
        if (!g.activeInHierarchy) return;
        var text = g.GetComponent<TextMeshPro>();
        if (text != null) output.WriteLine(path + ": " + text.text);
        var sprite = g.GetComponent<tk2dBaseSprite>();
        if (sprite != null) output.WriteLine(path + ": " + sprite.CurrentSpriteName + (sprite.color.a < 1f ? " (alpha " + sprite.color.a + ")" : ""));
        bool bare = text == null && sprite == null;
        if (bare && g.name.StartsWith("btn")) output.WriteLine(path + ": (button)");
        var toggle = g.GetComponent<tk2dUIToggleButton>();
        if (toggle != null) output.WriteLine(path + ": " + (toggle.IsOn ? "on" : "off"));
        // A lit marker, nothing drawn but itself: a star or combo slot, a highlight marker, and on a card
        // a moss layer (while its moss shows), the net, crab, curtain, ink or bomb.
        bool onCard = g.transform.parent != null && g.transform.parent.GetComponent<Card>() != null;
        if (bare && g.transform.childCount == 0 && (g.name.StartsWith("stars") || g.name.StartsWith("combos") || g.name == "CardHint"
            || onCard && (g.name.StartsWith("multiBarriers") && g.transform.parent.Find("parentMultiBarrier").gameObject.activeSelf || g.name is "net" or "crab" or "curtain" or "curtainInk" or "bomb")))
            output.WriteLine(path + ": (on)");
        // A bar filled through its material's "_Alpha" offset.
        if (g.name.StartsWith("progress") && g.GetComponent<Renderer>() is Renderer bar && bar.GetType() == typeof(Renderer)) output.WriteLine(path + ": filled " + (1 - bar.material.GetTextureOffset("_Alpha").x).ToString("0.00", CultureInfo.InvariantCulture));
        foreach (var (child, name) in Children(g)) ShowTree(child, path + "/" + name);
    }

    static GameObject Find(string path)
    {
        var parts = path.Split('/');
        var g = VisibleRoots().LastOrDefault(r => r.name == parts[0]);
        for (int i = 1; g != null && i < parts.Length; i++)
        {
            // A name may hold '/' itself (the editor's tiles are named "x/y").
            string name = parts[i];
            while (!Children(g).Any(c => c.name == name) && i + 1 < parts.Length) name += "/" + parts[++i];
            g = Children(g).Where(c => c.name == name).Select(c => c.obj).FirstOrDefault();
        }
        if (g == null) throw new ArgumentException("nothing at " + path);
        return g;
    }

    static bool Locked()
    {
        if (Scene.IsLocked) output.WriteLine("(locked)");
        return Scene.IsLocked;
    }

    static bool Has(GameObject g, string method) =>
        g.GetComponents<MonoBehaviour>().Any(m => m.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null);

    /// <summary>A button press: to the top popup that has the method, else to the active scene object that has it.</summary>
    static void Click(string method, string buttonName)
    {
        if (Locked()) return;
        var roots = VisibleRoots().ToList();
        var popup = roots.LastOrDefault(r => r.GetComponent<IPopupWnd>() != null);
        GameObject target = popup != null && Has(popup, method) ? popup : null;
        target ??= roots.Where(r => r.GetComponent<IPopupWnd>() == null)
            .SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()).Select(m => m.gameObject).FirstOrDefault(g => Has(g, method));
        if (target == null) throw new ArgumentException("no active object has " + method);

        if (buttonName == null)
        {
            target.SendMessage(method, null, SendMessageOptions.DontRequireReceiver);
            return;
        }
        var button = target.transform.root.GetComponentsInChildren<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == buttonName)
            ?? throw new ArgumentException("no button " + buttonName);
        var item = button.GetComponent<tk2dUIItem>() ?? button.AddComponent<tk2dUIItem>();
        item.sendMessageTarget = target;
        item.SendMessageOnClickMethodName = method;
        item.SimulateClick();
    }

    /// <summary>A touch on the object (button 0) or a right-button press (1), with the pointer on it.</summary>
    static void Tap(GameObject g, int button)
    {
        if (Locked()) return;
        var cam = UnityEngine.Object.FindObjectOfType<Camera>();
        if (cam != null) Input.mousePosition = cam.WorldToScreenPoint(g.transform.position);
        if (button == 1)
        {
            Hover(g);
            Input.Press(KeyCode.Mouse1);
            Frame();
            Input.Release(KeyCode.Mouse1);
            return;
        }
        var receiver = g;
        while (receiver.transform.parent != null && !Has(receiver, "OnMouseDown")) receiver = receiver.transform.parent.gameObject;
        // A handler's serialized collider (its placeholder child "collider") stands for its own.
        var collider = receiver.GetComponent<BoxCollider>() ?? receiver.transform.Find("collider")?.GetComponent<BoxCollider>();
        if (collider != null && (!collider.enabled || collider.size == Vector3.zero))
        {
            output.WriteLine("(nothing to tap)");
            return;
        }
        // OnMouseDown and OnMouseUp go straight to the nearest object up the parent chain that has
        // an OnMouseDown method, with no raycast. Only a disabled or zero-size collider stops
        // them. Unity raycasts from the pointer to find the collider's object instead.
        Input.Press(KeyCode.Mouse0);
        receiver.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
        Frame();
        Input.Release(KeyCode.Mouse0);
        receiver.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
    }

    static void Hover(GameObject g)
    {
        if (hovered == g) return;
        if (hovered != null) hovered.SendMessage("OnMouseExit", null, SendMessageOptions.DontRequireReceiver);
        hovered = g;
        g.SendMessage("OnMouseEnter", null, SendMessageOptions.DontRequireReceiver);
    }
}
