// Stand-in for the Unity editor's scene files and prefab assets: builds each scene and prefab the game loads by name, wired as the inspector would.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds every layer, prefab and scene the game loads. Program.Main calls Register before loading
/// any scene, and the scene builders below read the prefab fields that Register fills.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layers 8, 9 and 10. Masks are made as 1 &lt;&lt; layer, so the player mask is 256 and the
    /// ground mask is 1024.
    /// </summary>
    public const int playerLayer = 8, weaponLayer = 9, groundLayer = 10;
    /// <summary>
    /// leaderboardScene serves as both the registered scene name and MPGame's nextLevelName, so the
    /// two stay equal if the constant changes.
    /// </summary>
    public const string leaderboardScene = "MPLeaderboard", classicMenuScene = "MainMenu";

    /// <summary>
    /// Filled by Register, so they stay null until it runs. leaderBoardText is shared by the
    /// MPLevel_1 and MPLeaderboard scenes.
    /// </summary>
    public static GameObject skin, mpSkin, mpBot, leaderBoardText;
    /// <summary>
    /// menuLevel, level1 and level2 go to LevelChanger in MainMenu2, and the two mp levels go to
    /// MPLevelChanger in MPLevel1. Each scene also builds its own current level with
    /// Level(Obj(...)) rather than reusing these.
    /// </summary>
    public static LevelInfo menuLevel, level1, level2, mpLevelA, mpLevelB;

    /// <summary>Starts afresh and gives every layer, prefab and scene the code loads.</summary>
    public static void Register()
    {
        // The resets run before anything below is added, so the layers, resources and scenes that
        // follow are registered after them.
        Host.Reset();
        PhotonHost.Reset();
        garlavio.ad.AdsMaster.Reset();
        Host.NameLayer(playerLayer, "Player");
        Host.NameLayer(weaponLayer, "Weapon");
        Host.NameLayer(groundLayer, "Ground");

        // One builder makes all three fighter prefabs from the (multiplayer, bot) flags: (false,
        // false), (true, false) and (true, true).
        skin = Fighter(Host.NewPrefab("Fighter"), false, false);
        mpSkin = Fighter(Host.NewPrefab("MPFighter"), true, false);
        mpBot = Fighter(Host.NewPrefab("MPBot"), true, true);
        // Only the multiplayer prefabs become resources, under their prefab names "MPFighter" and
        // "MPBot". Program's ready action instantiates by mpSkin.name. The single-play skin is
        // handed to GameController.skins directly.
        Host.AddResource(mpSkin.name, mpSkin);
        Host.AddResource(mpBot.name, mpBot);

        var bullet = Host.NewPrefab("Bullet");
        bullet.AddComponent<PhotonView>();
        bullet.AddComponent<Rigidbody2D>();
        bullet.AddComponent<CircleCollider2D>();
        // 1 << playerLayer is 256, a mask with only the Player layer bit set.
        bullet.AddComponent<MPBullet>().damagedLayers = 1 << playerLayer;
        Host.AddResource("Bullet", bullet);

        var rocket = Host.NewPrefab("Rocket");
        rocket.AddComponent<Rigidbody2D>();
        rocket.AddComponent<CircleCollider2D>();
        rocket.AddComponent<MPRocket>().damagedLayers = 1 << playerLayer;
        // Registered under the path "Weapons/Rocket", while the bullet is registered at the top
        // level as "Bullet". A lookup must use the exact path.
        Host.AddResource("Weapons/Rocket", rocket);

        // Each effect prefab is just a ParticleSystem, registered as "Effects/PlayerHit",
        // "Effects/Sparks" and "Effects/Explosion".
        foreach (var effect in new[] { "PlayerHit", "Sparks", "Explosion" })
        {
            var o = Host.NewPrefab(effect);
            o.AddComponent<ParticleSystem>();
            Host.AddResource("Effects/" + effect, o);
        }

        // A bare Text prefab handed to MPGame and MPLeaderboard as leaderBoardText.
        leaderBoardText = Host.NewPrefab("LeaderBoardText");
        leaderBoardText.AddComponent<Text>();
        // Level prefabs built on Host prefab roots. The two multiplayer ones get PhotonViews and
        // kill zones inside Level.
        menuLevel = Level(Host.NewPrefab("MenuLevel"), false);
        level1 = Level(Host.NewPrefab("Level_1"), false);
        level2 = Level(Host.NewPrefab("Level_2"), false);
        mpLevelA = Level(Host.NewPrefab("MPLevel_A"), true);
        mpLevelB = Level(Host.NewPrefab("MPLevel_B"), true);

        // Scenes are registered as builder methods keyed by name. "MainMenu_2" is Program's
        // default start scene. Names starting with "MP" make Program connect before loading.
        Host.AddScene("MainMenu_2", MainMenu2);
        Host.AddScene("MPMenu", MPMenu);
        Host.AddScene("MPLobby", MPLobbyScene);
        Host.AddScene("MPLevel_1", MPLevel1);
        Host.AddScene(leaderboardScene, Leaderboard);
        Host.AddScene("GameLevel", GameLevel);
        Host.AddScene(classicMenuScene, ClassicMenu);
    }

    // ---- the inspector's part

    /// <summary>Sets fields by name, private [SerializeField] ones too, as the inspector does.</summary>
    public static T Wire<T>(T target, params object[] namesAndValues)
    {
        // namesAndValues alternates field name and value. An odd count fails at namesAndValues[i +
        // 1] on the last name.
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            var name = (string)namesAndValues[i];
            FieldInfo field = null;
            // Walks up the base types, because Type.GetField with NonPublic does not return
            // private fields declared in a base class. The first match wins, so a derived field
            // hides a base field of the same name.
            for (var t = target.GetType(); field == null && t != null; t = t.BaseType)
                field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // An unknown name throws right away, so a renamed field breaks the scene build instead
            // of being left unset.
            if (field == null) throw new MissingFieldException(target.GetType().Name, name);
            // FieldInfo.SetValue does no conversion, so values must already have the field's type.
            // That is why callers pass (LayerMask)(1 << groundLayer) rather than the int 1024, and
            // 2f rather than 2.
            field.SetValue(target, namesAndValues[i + 1]);
        }
        // Returning target lets calls chain: Countdown returns the wired Timer, and MainMenu2
        // subscribes ChangeEffects on the wired SettingsEditor.
        return target;
    }

    public static GameObject Obj(string name, GameObject parent = null, float x = 0f, float y = 0f, bool active = true)
    {
        var o = new GameObject(name);
        // With worldPositionStays false, the next line's x and y are relative to the parent. z is
        // always 0.
        if (parent != null) o.transform.SetParent(parent.transform, false);
        o.transform.localPosition = new Vector3(x, y, 0f);
        // Deactivated only after parenting and positioning. Program's Visible walk skips inactive
        // objects and everything under them.
        if (!active) o.SetActive(false);
        return o;
    }

    public static Text Label(string name, GameObject parent, string text = "", bool active = true)
    {
        // An object carrying only a Text. Program's Show prints its text once it is visible and
        // non-blank.
        var label = Obj(name, parent, 0f, 0f, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The CanvasGroup is added before the FadeGroup. Program's Visible treats a CanvasGroup with
    /// alpha &lt;= 0 as hidden.
    /// </summary>
    public static FadeGroup Fader(string name, GameObject parent, bool active)
    {
        var o = Obj(name, parent, 0f, 0f, active);
        o.AddComponent<CanvasGroup>();
        return o.AddComponent<FadeGroup>();
    }

    /// <summary>
    /// The layer is set before the collider is added. Used for ground, crates, kill zones and
    /// pick-up triggers.
    /// </summary>
    static T Box<T>(string name, GameObject parent, float x, float y, int layer) where T : Collider2D
    {
        var o = Obj(name, parent, x, y);
        o.layer = layer;
        return o.AddComponent<T>();
    }

    // ---- prefabs

    /// <summary>One fighter for every use: single play or multiplayer, the player or a bot.</summary>
    public static GameObject Fighter(GameObject root, bool multiplayer, bool bot)
    {
        root.tag = "Player";
        // Only the multiplayer variants get a PhotonView, added before the other components.
        if (multiplayer) root.AddComponent<PhotonView>();
        var parts = root.AddComponent<CharacterParts>();
        // Every limb sits on the Player layer with its own collider and Rigidbody2D. Only the head
        // is round. The Rigidbody2D is returned for CharacterParts.
        Rigidbody2D Limb(string name, GameObject parent, float x, float y, bool round = false)
        {
            var o = Obj(name, parent, x, y);
            o.layer = playerLayer;
            if (round) o.AddComponent<CircleCollider2D>(); else o.AddComponent<BoxCollider2D>();
            return o.AddComponent<Rigidbody2D>();
        }
        parts.spineUpper = Limb("SpineUpper", root, 0f, 1f);
        parts.spineLower = Limb("SpineLower", root, 0f, 0f);
        parts.head = Limb("Head", root, 0f, 2f, true);
        // Hands and legs are bodiless grouping objects. Their Transforms go to CharacterParts, and
        // the limb positions are relative to them.
        var leftHand = Obj("LeftHand", root);
        var rightHand = Obj("RightHand", root);
        var leftLeg = Obj("LeftLeg", root);
        var rightLeg = Obj("RightLeg", root);
        parts.leftHand = leftHand.transform;
        parts.leftHandUpper = Limb("LeftHandUpper", leftHand, -0.6f, 1.2f);
        parts.leftHandLower = Limb("LeftHandLower", leftHand, -0.6f, 0.4f);
        parts.rightHand = rightHand.transform;
        parts.rightHandUpper = Limb("RightHandUpper", rightHand, 0.6f, 1.2f);
        parts.rightHandLower = Limb("RightHandLower", rightHand, 0.6f, 0.4f);
        parts.leftLeg = leftLeg.transform;
        parts.leftLegUpper = Limb("LeftLegUpper", leftLeg, -0.25f, -1f);
        parts.leftLegLower = Limb("LeftLegLower", leftLeg, -0.25f, -2f);
        parts.rightLeg = rightLeg.transform;
        parts.rightLegUpper = Limb("RightLegUpper", rightLeg, 0.25f, -1f);
        parts.rightLegLower = Limb("RightLegLower", rightLeg, 0.25f, -2f);
        parts.healthSprite = Obj("Health", root, 0f, 3f).AddComponent<SpriteRenderer>();
        // One TextMesh at y 5 is wired into either Nickname or MPNickname through its textMesh
        // field.
        var nick = Obj("Nickname", root, 0f, 5f).AddComponent<TextMesh>();

        if (!multiplayer)
        {
            // The single-play set of components. The else branch adds the MP counterparts, which
            // need PhotonView from above.
            root.AddComponent<CharacterParams>();
            // isAI comes from the bot flag. MainMenu2 builds its three bots with bot true, and the
            // skin prefab has it false.
            root.AddComponent<CharacterController>().isAI = bot;
            root.AddComponent<PhysicsController>();
            root.AddComponent<CharacterWeapons>();
            Wire(root.AddComponent<Nickname>(), "textMesh", nick);
        }
        else
        {
            // worldLayers is 1 << 10 = 1024, only the Ground layer.
            Wire(root.AddComponent<MPCharacterParams>(), "worldLayers", (LayerMask)(1 << groundLayer));
            root.AddComponent<MPCharacterController>().isAI = bot;
            Wire(root.AddComponent<MPPhysicsController>(), "isBot", bot);
            root.AddComponent<MPCharacterWeapons>();
            Wire(root.AddComponent<MPNickname>(), "textMesh", nick);
            // In multiplayer only, the head also gets MPHeadForcer.
            parts.head.gameObject.AddComponent<MPHeadForcer>();
        }
        // Five colours. CharacterColor.SetColor picks id modulo 5, so id 7 gives index 2 (red) and
        // id -1 wraps to index 4 (green).
        root.AddComponent<CharacterColor>().colors = new[] { Color.white, Color.blue, Color.red, Color.yellow, new Color(0f, 0.8f, 0f) };
        return root;
    }

    /// <summary>An arena: spawn points, ground, a weapon, a breakable crate; multiplayer ones also kill zones.</summary>
    public static LevelInfo Level(GameObject root, bool multiplayer)
    {
        // Multiplayer levels get a PhotonView before LevelInfo is added.
        if (multiplayer) root.AddComponent<PhotonView>();
        var level = root.AddComponent<LevelInfo>();
        // The sprite is named after the level root, e.g. "Level_1".
        level.backgroundSprite = new Sprite { name = root.name };
        level.anim = root.AddComponent<Animator>();
        // Five spawn points at x = -12 + 6i, which gives -12, -6, 0, 6 and 12, all at y 4.
        level.spawnPoints = new Transform[5];
        for (int i = 0; i < 5; i++)
        {
            var point = Obj("SpawnPoint" + i, root, -12f + 6f * i, 4f);
            point.AddComponent<SpawnPoint>();
            level.spawnPoints[i] = point.transform;
        }
        // Ground on the Ground layer at y -3, below the spawn points.
        Box<BoxCollider2D>("Ground", root, 0f, -3f, groundLayer);

        if (!multiplayer)
        {
            // Two launchers at x = -8 + 16i, which gives -8 and 8. Each is tagged "Weapon" on the
            // Weapon layer, with a child circle as its pick-up trigger.
            for (int i = 0; i < 2; i++)
            {
                var w = Obj("RocketLauncher" + i, root, -8f + 16f * i, -1f);
                w.tag = "Weapon";
                w.layer = weaponLayer;
                w.AddComponent<Rigidbody2D>();
                w.AddComponent<BoxCollider2D>();
                var launcher = w.AddComponent<MPRocketLauncher>();
                launcher.pickUpTrigger = Box<CircleCollider2D>("PickUp", w, 0f, 0f, weaponLayer).gameObject;
                launcher.shootingPos = Obj("ShootingPos", w, 1f, 0f).transform;
                launcher.shootingSpeed = 1.5f;
                launcher.bulletSpeed = 3000f;
                launcher.recoil = 500f;
                launcher.allowPickUp = true;
            }
        }
        else
        {
            // The multiplayer weapons sit at the same two x positions. Each gets its own
            // PhotonView and an MPPickupTrigger wired with the player mask 256 and a reference
            // back to this weapon.
            for (int i = 0; i < 2; i++)
            {
                var w = Obj("Automatic" + i, root, -8f + 16f * i, -1f);
                w.AddComponent<PhotonView>();
                w.AddComponent<Rigidbody2D>();
                w.AddComponent<BoxCollider2D>();
                var automatic = w.AddComponent<MPAutomatic>();
                var pickUp = Box<CircleCollider2D>("PickUp", w, 0f, 0f, weaponLayer).gameObject;
                Wire(pickUp.AddComponent<MPPickupTrigger>(), "triggerMask", (LayerMask)(1 << playerLayer), "weapon", automatic);
                automatic.pickUpTrigger = pickUp;
                automatic.shootingPos = Obj("ShootingPos", w, 1f, 0f).transform;
                automatic.shootingSpeed = 0.3f;
                automatic.bulletSpeed = 1500f;
                automatic.recoil = 100f;
            }
            // KillZone at y -20 catches fighters that fall far below the ground. Spikes use the
            // same trigger with killer set to false.
            var killZone = Box<BoxCollider2D>("KillZone", root, 0f, -20f, groundLayer).gameObject;
            Wire(killZone.AddComponent<MPKillerTrigger>(), "triggerMask", (LayerMask)(1 << playerLayer));
            var spikes = Box<BoxCollider2D>("Spikes", root, 15f, -2f, groundLayer).gameObject;
            Wire(spikes.AddComponent<MPKillerTrigger>(), "triggerMask", (LayerMask)(1 << playerLayer), "killer", false);
        }

        // A crate at y -2 in every level. Only multiplayer levels add the PhotonView, body and
        // sync component.
        var crate = Box<BoxCollider2D>("Crate", root, 0f, -2f, groundLayer).gameObject;
        if (multiplayer)
        {
            crate.AddComponent<PhotonView>();
            crate.AddComponent<Rigidbody2D>();
            crate.AddComponent<MPSyncObject>();
        }
        crate.AddComponent<Explodable>();
        // Four inactive pieces in a 2x2 grid: i % 2 picks the column and i / 2 the row. That gives
        // (-0.25, -0.25), (0.25, -0.25), (-0.25, 0.25) and (0.25, 0.25).
        for (int i = 0; i < 4; i++)
        {
            var piece = Obj("piece" + i, crate, -0.25f + 0.5f * (i % 2), -0.25f + 0.5f * (i / 2), false);
            piece.AddComponent<Rigidbody2D>();
            piece.AddComponent<BoxCollider2D>();
        }
        return level;
    }

    // ---- scene parts

    static GameCamera Camera()
    {
        var o = Obj("Main Camera", null, 0f, 0f);
        // Placed at z -10. MainMenu2's camera positions for garderobe and game selection use the
        // same z.
        o.transform.position = new Vector3(0f, 0f, -10f);
        o.AddComponent<Camera>();
        o.AddComponent<Animator>();
        // rotationSpeed must be passed as a float literal, because SetValue does not convert an
        // int.
        Wire(o.AddComponent<CameraRotator>(), "rotationSpeed", 2f);
        return o.AddComponent<GameCamera>();
    }

    /// <summary>
    /// The Animator sits on the Timer object itself, and the text on its child "TimerText".
    /// </summary>
    static Timer Countdown(GameObject canvas)
    {
        var o = Obj("Timer", canvas);
        var text = Label("TimerText", o);
        return Wire(o.AddComponent<Timer>(), "timerText", text, "timerAnimator", o.AddComponent<Animator>(),
            "numberColor", Color.white, "goColor", Color.yellow);
    }

    static Stick Joystick(string name, GameObject canvas) => Obj(name, canvas).AddComponent<Stick>();

    static void Overlays(GameObject canvas)
    {
        // WinnerText is built inactive and handed to WinText's text field.
        Wire(Obj("WinText", canvas).AddComponent<WinText>(), "text", Label("WinnerText", canvas, "", false));
        LoadingOverlay(canvas);
    }

    static void LoadingOverlay(GameObject canvas)
    {
        // The loading panel starts inactive, so Show does not print "LOADING..." until something
        // activates it.
        var panel = Fader("LoadingPanel", canvas, false);
        Label("LoadingText", panel.gameObject, "LOADING...");
        Wire(Obj("Loading", canvas).AddComponent<Loading>(), "loadingPanel", panel);
    }

    // ---- scenes

    public static void MainMenu2()
    {
        var cam = Camera();
        var canvas = Obj("Canvas");

        var levelChanger = Obj("LevelChanger").AddComponent<LevelChanger>();
        // currentLevel is a fresh copy built in the scene, while mainMenuLevel is the prefab from
        // Register.
        levelChanger.currentLevel = Level(Obj("MenuLevel"), false);
        levelChanger.levels.Add(level1);
        levelChanger.levels.Add(level2);
        Wire(levelChanger, "mainMenuLevel", menuLevel,
            "backgroundSprite", Obj("Background").AddComponent<SpriteRenderer>());

        var gameUI = Fader("GameUI", canvas, false);
        var gameTimer = Label("GameTimer", gameUI.gameObject);
        var pauseButton = Obj("PauseButton", gameUI.gameObject, 0f, 0f, false);
        var pausePanel = Obj("PausePanel", canvas, 0f, 0f, false);
        Label("PausedText", pausePanel, "PAUSE");
        var menuUI = Fader("MainMenuUI", canvas, false);
        Label("RoundsTitle", menuUI.gameObject, "ROUNDS");
        var roundsText = Label("RoundsText", menuUI.gameObject);
        Label("MoneyTitle", menuUI.gameObject, "COINS");
        var moneyText = Label("MoneyText", menuUI.gameObject);
        Obj("MoneyLabel", canvas).AddComponent<Text>().gameObject.AddComponent<MoneyLabelUpdater>();

        var nicknameEditor = Fader("NicknameEditor", canvas, false);
        Label("NicknameTitle", nicknameEditor.gameObject, "ENTER NICKNAME");
        // This name must match Program's default session, which types into "NicknameField" and
        // clicks NicknameEditor.NicknameConfirmed.
        var nicknameField = Obj("NicknameField", nicknameEditor.gameObject).AddComponent<InputField>();
        Wire(nicknameEditor.gameObject.AddComponent<NicknameEditor>(), "field", nicknameField);

        var settings = Fader("SettingsEditor", canvas, false);
        var effects = Label("EffectsToggle", settings.gameObject, "EFFECTS").gameObject.AddComponent<Toggle>();
        // Wire returns the SettingsEditor, so its ChangeEffects is subscribed to the toggle.
        // Program's toggle action flips isOn.
        effects.onValueChanged += Wire(settings.gameObject.AddComponent<SettingsEditor>(), "effectToogle", effects).ChangeEffects;
        // Alternating names and values: "gameButton", then a Button, then "gamePanel", then a
        // panel object. Four tabs give 16 entries, which set eight fields on Settings.
        var tabs = new List<object>();
        foreach (var tab in new[] { "game", "controll", "graphics", "sound" })
        {
            tabs.Add(tab + "Button");
            tabs.Add(Label(tab + "Button", settings.gameObject, tab.ToUpper()).gameObject.AddComponent<Button>());
            tabs.Add(tab + "Panel");
            tabs.Add(Label(tab + "Panel", settings.gameObject, tab.ToUpper() + " SETTINGS", false).gameObject);
        }
        Wire(settings.gameObject.AddComponent<Settings>(), tabs.ToArray());

        // The end screen starts inactive, with its faded panel as a child.
        var gameEndUI = Obj("GameEndUI", canvas, 0f, 0f, false).AddComponent<GameEndUI>();
        var endPanel = Fader("GameEndPanel", gameEndUI.gameObject, false);
        Wire(gameEndUI, "panel", endPanel, "winnerText", Label("WinnerName", endPanel.gameObject),
            "roundsText", Label("RoundsPlayed", endPanel.gameObject));

        var controller = Obj("GameController").AddComponent<GameController>();
        // Three AI fighters named "Bot 1" to "Bot 3" join controller.characters.
        for (int i = 0; i < 3; i++)
        {
            var bot = Fighter(Obj("Bot" + (i + 1)), false, true);
            bot.GetComponent<Nickname>().nickName = "Bot " + (i + 1);
            controller.characters.Add(bot);
        }
        controller.skins.Add(skin);
        controller.gameEndUI = gameEndUI;
        controller.androidJoystick = Joystick("Joystick", gameUI.gameObject);
        controller.androidJoystickAim = Joystick("JoystickAim", gameUI.gameObject);
        // Field names must match exactly, including the capitalised "GameUI".
        Wire(controller, "levelChanger", levelChanger, "timer", Countdown(canvas), "GameUI", gameUI,
            "pauseButton", pauseButton, "gameTimer", gameTimer, "roundsText", roundsText, "moneyText", moneyText,
            "pausePanel", pausePanel);

        // The garderobe and game-select positions sit 20 units to either side of the camera, at
        // its z of -10.
        Wire(Obj("NewMainMenu").AddComponent<NewMainMenu>(), "garderobePos", new Vector3(-20f, 0f, -10f),
            "selectGamePos", new Vector3(20f, 0f, -10f), "mainCamera", cam.gameObject,
            "nickNameEditor", nicknameEditor, "settingsEditor", settings, "gameUI", gameUI, "mainMenuUI", menuUI);

        Overlays(canvas);
        // Built at y -300 with a show position of -200.
        Wire(Obj("MoreGames", menuUI.gameObject, 0f, -300f).AddComponent<MoreGames>(), "showPosition", new Vector3(0f, -200f, 0f));
        var coinsPanel = Fader("GetCoinsPanel", canvas, false);
        Wire(Obj("GetCoins", canvas).AddComponent<GetCoins>(), "panel", coinsPanel, "countText", Label("CoinsText", coinsPanel.gameObject));
        var tutorial = Label("Tutorial", canvas, "TUTORIAL").gameObject;
        tutorial.AddComponent<CanvasGroup>();
        tutorial.AddComponent<TutorialUI>();
        // The banner starts inactive and carries the RawImage that StartBanner is given.
        var banner = Obj("Banner", canvas, 0f, 0f, false);
        Wire(Obj("StartBanner", canvas).AddComponent<StartBanner>(), "banner", banner, "bannerImage", banner.AddComponent<RawImage>());
        var ourGames = Obj("OurGames", menuUI.gameObject).AddComponent<OurGames>();
        // Both language variants start inactive under OurGames.
        ourGames.ourGames = Obj("OurGamesEnglish", ourGames.gameObject, 0f, 0f, false);
        ourGames.ourGamesRus = Obj("OurGamesRussian", ourGames.gameObject, 0f, 0f, false);
        Obj("GPServices").AddComponent<GPServices>();
    }

    public static void MPMenu()
    {
        var canvas = Obj("Canvas");
        var roomName = Obj("RoomName", canvas).AddComponent<InputField>();
        var isOpen = Obj("IsOpen", canvas).AddComponent<Toggle>();
        // Set on before MPMainMenu is wired to it.
        isOpen.isOn = true;
        Wire(Obj("MPMainMenu").AddComponent<MPMainMenu>(), "roomName", roomName, "isOpen", isOpen);
        Obj("PlayersCount", canvas).AddComponent<Text>().gameObject.AddComponent<PlayersCount>();
        LoadingOverlay(canvas);
    }

    public static void MPLobbyScene()
    {
        Camera();
        var canvas = Obj("Canvas");
        var ground = Obj("LobbyFloor");
        Box<BoxCollider2D>("Ground", ground, 0f, -3f, groundLayer);
        var gameUI = Fader("GameUI", canvas, false);
        var lobby = Obj("MPLobby");
        lobby.AddComponent<PhotonView>();
        var mpLobby = lobby.AddComponent<MPLobby>();
        // The lobby spawns the multiplayer fighter prefab that Register added as a resource.
        mpLobby.skins.Add(mpSkin);
        // TimerLabel starts inactive with "STARTING".
        Wire(mpLobby, "timerLabel", Label("TimerLabel", canvas, "STARTING", false),
            "waitingPlayers", Label("WaitingPlayers", canvas), "timer", Countdown(canvas),
            "gameTimer", Label("GameTimer", gameUI.gameObject), "gameUI", gameUI,
            "joyStick", Joystick("Joystick", gameUI.gameObject));
        Obj("JumpButton", gameUI.gameObject).AddComponent<MPJumpButton>();
        LoadingOverlay(canvas);
    }

    public static void MPLevel1()
    {
        Camera();
        var canvas = Obj("Canvas");
        var gameUI = Fader("GameUI", canvas, false);
        var pausePanel = Obj("PausePanel", canvas, 0f, 0f, false);
        Label("PausedText", pausePanel, "PAUSE");
        var loadingPlayers = Obj("LoadingPlayers", canvas);
        Label("LoadingPlayersText", loadingPlayers, "WAITING FOR PLAYERS");
        var leaderBoard = Obj("LeaderBoard", gameUI.gameObject);
        leaderBoard.AddComponent<GridLayoutGroup>();

        // The scene's own level serves as MPGame's currentLevel and as both the current and
        // main-menu level of the changer.
        var level = Level(Obj("Level_1"), true);
        var changer = Obj("MPLevelChanger").AddComponent<MPLevelChanger>();
        changer.currentLevel = level;
        changer.levels.Add(mpLevelA);
        changer.levels.Add(mpLevelB);
        Wire(changer, "mainMenuLevel", level, "backgroundSprite", Obj("Background").AddComponent<SpriteRenderer>());

        var game = Obj("MPGame");
        game.AddComponent<PhotonView>();
        var mpGame = game.AddComponent<MPGame>();
        mpGame.currentLevel = level;
        mpGame.leaderBoard = leaderBoard;
        mpGame.leaderBoardText = leaderBoardText;
        mpGame.skins.Add(mpSkin);
        // nextLevelName is leaderboardScene, the name under which Register added the Leaderboard
        // builder.
        Wire(mpGame, "timer", Countdown(canvas), "gameTimer", Label("GameTimer", gameUI.gameObject),
            "gameUI", gameUI, "pausePanel", pausePanel, "loadingPlayers", loadingPlayers,
            "nextLevelName", leaderboardScene, "joyStick", Joystick("Joystick", gameUI.gameObject));
        Obj("JumpButton", gameUI.gameObject).AddComponent<MPJumpButton>();
        Overlays(canvas);
    }

    public static void Leaderboard()
    {
        var canvas = Obj("Canvas");
        var board = Obj("LeaderBoard", canvas);
        board.AddComponent<GridLayoutGroup>();
        var multMoney = Obj("MultMoney", canvas);
        // The "x2" label sits under MultMoney, which MPLeaderboard receives as multMoney.
        Label("MultMoneyText", multMoney, "x2");
        var mpLeaderboard = Obj("MPLeaderboard").AddComponent<MPLeaderboard>();
        mpLeaderboard.leaderBoard = board;
        mpLeaderboard.leaderBoardText = leaderBoardText;
        mpLeaderboard.multMoney = multMoney;
        mpLeaderboard.money = Label("Money", canvas);
        LoadingOverlay(canvas);
    }

    public static void GameLevel()
    {
        Camera();
        Level(Obj("Arena"), false);
    }

    public static void ClassicMenu()
    {
        var canvas = Obj("Canvas");
        // Each panel is a Fader with an Animator and a title made from its name, e.g.
        // "GarderobePanel" becomes "GARDEROBE".
        GameObject Panel(string name, bool active)
        {
            var o = Fader(name, canvas, active).gameObject;
            o.AddComponent<Animator>();
            Label(name + "Title", o, name.Replace("Panel", "").ToUpper());
            return o;
        }
        var inputField = Obj("NicknameField", canvas).AddComponent<InputField>();
        var garderobe = Panel("GarderobePanel", false);
        // With alpha 0, Program's Visible skips the garderobe and its children while it stays
        // active.
        garderobe.GetComponent<CanvasGroup>().alpha = 0f;
        // Of the panels, only MainPanel is built active.
        Wire(Obj("MainMenu").AddComponent<MainMenu>(), "mainPanel", Panel("MainPanel", true),
            "exitPanel", Panel("ExitPanel", false), "levelsPanel", Panel("LevelsPanel", false), "settingsPanel", Panel("SettingsPanel", false),
            "garderobePanel", garderobe, "inputField", inputField,
            "coins", Label("Coins", canvas), "rounds", Label("Rounds", canvas));
        LoadingOverlay(canvas);
    }
}
