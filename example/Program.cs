// The start: does the host's part (Unity's player) for one short console session: builds the scenes, runs the frame loop, plays the player's actions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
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
        "wait:1", "type:NicknameField=Fighter", "click:NicknameEditor.NicknameConfirmed", "wait:2",
        "click:NewMainMenu.StartGame", "wait:1.1", "wait:2", "wait:10", "wait:22",
        "click:NewMainMenu.StartMultiplayer", "wait:3", "wait:10", "wait:12",
    };

    public static int Main(string[] args)
    {
        Scenes.Register();
        // Kept per user between starts, as Unity's player keeps PlayerPrefs; the default session starts fresh and keeps nothing.
        var prefs = args.Length > 0 ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "Fighter", "prefs.txt") : null;
        if (prefs != null) Host.LoadPrefs(prefs);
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
        if (prefs != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(prefs));
            Host.SavePrefs(prefs);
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
            case "ready":
            {
                // Name's client has loaded the match level and done what MPGame.Start does: its fighter appears and sends its name, its team is blue.
                var player = PhotonNetwork.playerList.FirstOrDefault(p => p.NickName == arg && !p.IsLocal)
                    ?? throw new ArgumentException("no remote player " + arg + " in the room");
                var fighter = PhotonHost.Instantiate(player, Scenes.mpSkin.name, new Vector3(0f, 10 + PhotonNetwork.countOfPlayers * 5, 0f));
                fighter.GetComponent<PhotonView>().RPC("RPCSetNickname", PhotonTargets.AllBuffered, player.NickName, player.ID);
                player.SetTeam(PunTeams.Team.blue);
                Host.Frame();
                break;
            }
            case "room":
                PhotonHost.AddRemoteRoom(arg, new ExitGames.Client.Photon.Hashtable { { "game", "stickman3" } }, true, true, 4);
                Host.Frame();
                break;
            case "touch":
            {
                // The physics reports that B touched A.
                var (a, b) = Split(arg);
                var touched = Named(a);
                var collider = Named(b).GetComponent<Collider2D>() ?? throw new ArgumentException(b + " has no collider");
                Host.Send(touched, "OnTriggerEnter2D", collider);
                Host.Send(touched, "OnCollisionEnter2D", new Collision2D(collider, new ContactPoint2D(collider.transform.position, Vector2.up)));
                Host.Frame();
                break;
            }
            case "toggle":
            {
                var toggle = Find<Toggle>(arg);
                toggle.isOn = !toggle.isOn;
                Host.Frame();
                break;
            }
            default:
                throw new ArgumentException("unknown action; use key:, click:, type:, toggle:, player:, ready:, room:, touch: or wait:");
        }
    }

    // click:Type.Method[=a,b] calls a public method of an active component, as a UI button's OnClick does; of its overloads, the one taking that many values.
    static void Click(string arg)
    {
        var (call, value) = Split(arg);
        var values = value == null ? new string[0] : value.Split(',');
        var dot = call.LastIndexOf('.');
        var type = call.Substring(0, dot);
        var method = call.Substring(dot + 1);
        var target = Host.Behaviours().FirstOrDefault(b => b.GetType().Name == type)
            ?? throw new ArgumentException("no active " + type + " in the scene");
        var info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == method)
            .OrderBy(m => m.GetParameters().Length != values.Length || !m.GetParameters().All(p => p.ParameterType.IsAssignableTo(typeof(IConvertible))))
            .FirstOrDefault() ?? throw new ArgumentException(type + " has no public " + method);
        var args = info.GetParameters().Select((p, i) => i < values.Length
            ? (p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, values[i]) : Convert.ChangeType(values[i], p.ParameterType, CultureInfo.InvariantCulture))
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

    // An active object of the scene by name; a Parent/Child path picks one of several with the same name.
    static GameObject Named(string path)
    {
        var names = path.Split('/');
        return Visible().FirstOrDefault(o =>
        {
            var t = o.transform;
            for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != names[i]) return false;
            return true;
        }) ?? throw new ArgumentException("no active object " + path + " in the scene");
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
