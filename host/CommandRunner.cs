// The start: does the engine player's part. Builds the scene ("Singleton" with
// NativeHelperCallBack, "Canvas" with the scene's panels), then runs one command and one frame at
// a time: click/down/enter PATH, up, scroll PATH Y, open PATH, send PATH METHOD [ARG],
// wait SECONDS, show [PATH], # comment.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class CommandRunner
{
    static readonly string[] scenePanels = { "homePanel", "luckyCardPanel", "showRewardPanel", "rankPanel", "signPanel", "levelPassPanel", "DialogPanel" };
    readonly TextWriter output;

    public CommandRunner(string server, string persistentPath, TextWriter output)
    {
        this.output = output;
        Debug.sink = output.WriteLine;
        APIRequest.BaseUrl = server.EndsWith("/") ? server : server + "/";
        Application.persistentDataPath = persistentPath;
        PlayerLoop.LoadScene();
        new GameObject("Singleton").AddComponent<NativeHelperCallBack>();
        // The panels wake once all of them are in place, as a scene's objects do.
        var canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        foreach (var panel in scenePanels)
            Object.Instantiate(Resources.Load<GameObject>("Scene/" + panel), canvas.transform).name = panel;
        canvas.SetActive(true);
        PlayerLoop.Frame();
    }

    public void Run(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        // A path may hold spaces ("Scroll View"): it runs to the end, or to the last word for scroll.
        string path = words.Length < 2 || words[0] == "send" ? words.ElementAtOrDefault(1)
            : string.Join(" ", words.Skip(1).Take(words.Length - (words[0] == "scroll" ? 2 : 1)));
        var target = words.Length > 1 && words[0] != "wait" ? Find(path) : null;
        if (words.Length > 1 && words[0] != "wait" && target == null)
            output.WriteLine("no object at " + path);
        else if (target != null && "click down enter scroll".Contains(words[0]) && !target.activeInHierarchy)
            output.WriteLine("not active: " + path);
        else switch (words[0])
        {
            case "click": PlayerLoop.Click(target); break;
            case "down": PlayerLoop.PointerDown(target); break;
            case "enter": PlayerLoop.PointerEnter(target); break;
            case "up": PlayerLoop.PointerUp(); break;
            case "scroll": target.GetComponent<ScrollRect>().normalizedPosition = new Vector2(0, float.Parse(words.Last(), CultureInfo.InvariantCulture)); break;
            case "open": target.SetActive(true); target.transform.SetAsLastSibling(); break;
            case "send": target.SendMessage(words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null); break;
            case "wait":
                for (int i = 1; i < Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Time.deltaTime); i++) PlayerLoop.Frame();
                break;
            case "show": Show(target ?? Find("Canvas"), ""); break;
            default: output.WriteLine("unknown command: " + words[0]); break;
        }
        PlayerLoop.Frame();
    }

    /// <summary>An object by a path of names from a scene root, inactive ones included below the root.</summary>
    public static GameObject Find(string path)
    {
        var parts = path.Split('/', 2);
        var root = GameObject.Find(parts[0]);
        if (root == null || parts.Length == 1) return root;
        var found = root.transform.Find(parts[1]);
        return found == null ? null : found.gameObject;
    }

    /// <summary>Prints the active objects under go, indented, with visible texts and toggle states.</summary>
    void Show(GameObject go, string indent)
    {
        if (!go.activeInHierarchy) return;
        var text = go.GetComponent<Text>();
        var toggle = go.GetComponent<Toggle>();
        output.WriteLine(indent + go.name
            + (text != null && text.color.a > 0 && text.text != "" ? " \"" + text.text + "\"" : "")
            + (toggle != null ? (toggle.isOn ? " [on]" : " [off]") : ""));
        foreach (Transform child in go.transform) Show(child.gameObject, indent + "  ");
    }
}
