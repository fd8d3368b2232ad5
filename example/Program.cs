// The start: does the host's part (Unity's player) for one short console session: builds the scenes, runs the frame loop, plays the player's actions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    // First start with a nickname, one round to its end, then multiplayer alone falling back to single play.
    static readonly string[] session =
    {
        "wait:1", "type:NicknameField=Stickman", "click:NicknameEditor.NicknameConfirmed", "wait:2",
        "click:NewMainMenu.StartGame", "wait:1.1", "wait:2", "wait:10", "wait:22",
        "click:NewMainMenu.StartMultiplayer", "wait:3", "wait:10", "wait:12",
    };

    public static int Main(string[] args)
    {
        Scenes.Register();
        var actions = args.ToList();
        var scene = "MainMenu_2";
        if (actions.Count > 0 && !actions[0].Contains(':'))
        {
            scene = actions[0];
            actions.RemoveAt(0);
        }
        else if (actions.Count == 0)
            actions.AddRange(session);

        // A multiplayer scene started by itself needs what the scenes before it leave: a connection, and a room past MPMenu.
        if (scene.StartsWith("MP"))
        {
            PhotonNetwork.ConnectUsingSettings("0.2");
            Host.Frame();
            if (scene != "MPMenu") PhotonNetwork.CreateRoom("Example", new RoomOptions { MaxPlayers = 4 }, new TypedLobby());
        }
        Host.LoadScene(scene);
        Host.Frame();
        Show("start " + scene);
        foreach (var action in actions)
        {
            try { Play(action); }
            catch (Exception e) { Console.WriteLine("! " + action + ": " + (e.InnerException ?? e).Message); }
            Show(action);
        }
        return 0;
    }

    static void Play(string action)
    {
        var colon = action.IndexOf(':');
        var kind = colon < 0 ? action : action.Substring(0, colon);
        var arg = colon < 0 ? "" : action.Substring(colon + 1);
        switch (kind)
        {
            case "key":
                Host.Press(Enum.Parse<KeyCode>(arg));
                Host.Frame();
                break;
            case "wait":
                Host.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "click":
                Click(arg);
                Host.Frame();
                break;
            case "type":
            {
                var (name, text) = Split(arg);
                Find<InputField>(name).text = text;
                Host.Frame();
                break;
            }
            case "player":
                PhotonHost.AddRemotePlayer(arg);
                Host.Frame();
                break;
            case "toggle":
            {
                var toggle = Find<Toggle>(arg);
                toggle.isOn = !toggle.isOn;
                Host.Frame();
                break;
            }
            default:
                throw new ArgumentException("unknown action; use key:, click:, type:, toggle:, player: or wait:");
        }
    }

    // click:Type.Method[=argument] calls a public method of an active component, as a UI button's OnClick does.
    static void Click(string arg)
    {
        var (call, value) = Split(arg);
        var dot = call.LastIndexOf('.');
        var type = call.Substring(0, dot);
        var method = call.Substring(dot + 1);
        var target = Host.Behaviours().FirstOrDefault(b => b.GetType().Name == type)
            ?? throw new ArgumentException("no active " + type + " in the scene");
        var info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public)
            ?? throw new ArgumentException(type + " has no public " + method);
        var args = info.GetParameters().Select(p => value != null
            ? (p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, value) : Convert.ChangeType(value, p.ParameterType, CultureInfo.InvariantCulture))
            : (p.HasDefaultValue ? p.DefaultValue : null)).ToArray();
        info.Invoke(target, args);
    }

    static (string, string) Split(string arg)
    {
        var eq = arg.IndexOf('=');
        return eq < 0 ? (arg, null) : (arg.Substring(0, eq), arg.Substring(eq + 1));
    }

    static T Find<T>(string name) where T : Component
    {
        return Visible().Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null && c.name == name)
            ?? throw new ArgumentException("no active " + typeof(T).Name + " named " + name);
    }

    // Every active object of the scene's hierarchies that hold an active behaviour.
    static IEnumerable<GameObject> Visible()
    {
        var roots = Host.Behaviours().Select(b => b.transform.root).Distinct().ToList();
        var seen = new List<GameObject>();
        void Walk(Transform t)
        {
            // Hidden by a transparent CanvasGroup or a "Hide" animation: not seen.
            var group = t.GetComponent<CanvasGroup>();
            var anim = t.GetComponent<Animator>();
            if (!t.gameObject.activeSelf || seen.Contains(t.gameObject) || (group != null && group.alpha <= 0f)
                || (anim != null && anim.state != null && anim.state.StartsWith("Hide"))) return;
            seen.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i));
        }
        foreach (var root in roots) Walk(root);
        return seen;
    }

    // The texts a person would see on screen: active Text and TextMesh, non-empty, each once.
    static void Show(string after)
    {
        var texts = new List<string>();
        foreach (var o in Visible())
        {
            var text = o.GetComponent<Text>();
            var mesh = o.GetComponent<TextMesh>();
            foreach (var s in new[] { text != null ? text.text : null, mesh != null ? mesh.text : null })
                if (!string.IsNullOrWhiteSpace(s) && !texts.Contains(s.Replace("\n", " ")))
                    texts.Add(s.Replace("\n", " "));
        }
        Console.WriteLine("[" + SceneManager.GetActiveScene().name + " " + after + "] " + string.Join(" | ", texts));
    }
}
