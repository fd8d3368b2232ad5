// Single play (jobs 1-9 of JOBS.md) and the rules they rest on, run through example/'s scenes.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using garlavio.ad;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public abstract class SingleTest : GameTest
{
    protected static GameController GC => GameController.instance;
    /// <summary>
    /// Indexes GC.characters, which test 2 shows holds four fighters after a respawn; an index past
    /// the end throws.
    /// </summary>
    protected static GameObject Bot(int i) => GC.characters[i];
    protected static CharacterParams Params(GameObject o) => o.GetComponent<CharacterParams>();
    /// <summary>
    /// Returns the upper-spine collider; tests pass it as the argument of OnTriggerEnter2D to make
    /// a pickup believe that fighter touched it.
    /// </summary>
    protected static Collider2D Limb(GameObject o) => o.GetComponent<CharacterParts>().spineUpper.GetComponent<Collider2D>();
    /// <summary>
    /// Index i follows the order FindGameObjectsWithTag returns; a Weapon-tagged object without
    /// MPRocketLauncher gives null at its slot, and too few weapons throws.
    /// </summary>
    protected static MPRocketLauncher Launcher(int i) => GameObject.FindGameObjectsWithTag("Weapon").Select(w => w.GetComponent<MPRocketLauncher>()).ToArray()[i];

    // Any object of the scene by name, inactive ones too.
    protected static GameObject Named(string name)
    {
        // Depth-first, pre-order search that visits children in index order and returns the first
        // match, so with duplicate names the earliest one in that walk wins.
        GameObject Walk(Transform t)
        {
            if (t.name == name) return t.gameObject;
            for (int i = 0; i < t.childCount; i++) { var o = Walk(t.GetChild(i)); if (o != null) return o; }
            return null;
        }
        // Each root is reached through a host behaviour, so an object is found only if some
        // behaviour lives in its hierarchy; inactive children are walked too, and null comes back
        // when nothing matches.
        return Host.Behaviours().Select(b => Walk(b.transform.root)).FirstOrDefault(o => o != null);
    }

    /// <summary>
    /// Throws if the object is missing or carries no Text component.
    /// </summary>
    protected static string TextOf(string name) => Named(name).GetComponent<Text>().text;

    // A later start: the fighter stands in the menu.
    protected static void Menu(string nick = "Neo")
    {
        // Both preferences are written before the scene loads so the scene can read them while
        // starting.
        PlayerPrefs.SetInt("FirstStart", 1);
        PlayerPrefs.SetString("Nickname", nick);
        Load("MainMenu_2");
        // One frame lets the loaded scene finish its setup before tests read
        // GameController.instance.
        Host.Frame();
    }

    protected static void Round()
    {
        Find<NewMainMenu>().StartGame();
        // Test 4 shows the countdown still at "3" after 1.1 s and the game clock running by 3.1 s;
        // 2.1 s puts the round in play just past the countdown.
        Host.RunSeconds(2.1f);
    }

    /// <summary>
    /// 100 damage is taken as lethal; passing no killer sends null, which the kill-count rule
    /// relies on to leave the player's kills alone.
    /// </summary>
    protected static void Kill(GameObject o, GameObject by = null) => Params(o).Damage(100, by == null ? null : by.GetComponent<Nickname>());

    // Player and two bots dead: the round ends; its slow ending and panel take about 2.5 s.
    protected static void RoundByDeaths()
    {
        Round();
        Kill(Bot(3)); Kill(Bot(0)); Kill(Bot(1));
        // Three seconds covers the roughly 2.5 s ending with some margin, so the next Round starts
        // from the menu.
        Host.RunSeconds(3f);
    }

    /// <summary>
    /// Output is restored in finally so an action that throws cannot leave Console redirected; the
    /// result is everything written while the action ran.
    /// </summary>
    protected static string Console(Action action)
    {
        var old = System.Console.Out;
        var w = new StringWriter();
        System.Console.SetOut(w);
        try { action(); } finally { System.Console.SetOut(old); }
        return w.ToString();
    }
}

public class SingleJobTests : SingleTest
{
    [Fact] // 1
    public void FirstStartAsksNicknameGrantsCoinsThenSkipsEditor()
    {
        Load("MainMenu_2");
        // On the first load the 300 coins are already granted, before any nickname is given.
        Assert.Equal(300, PlayerPrefs.GetInt("Money"));
        Named("NicknameField").GetComponent<InputField>().text = "Neo";
        Find<NicknameEditor>().NicknameConfirmed();
        // Two seconds lets the confirmed name reach the spawned player's label.
        Host.RunSeconds(2f);
        Assert.Equal("Neo", GC.player.GetComponentsInChildren<TextMesh>()[0].text);
        Load("MainMenu_2");
        // The second load must neither show the editor again nor grant the coins a second time.
        Assert.Null(Find<NicknameEditor>());
        Assert.Equal(300, PlayerPrefs.GetInt("Money"));
    }

    [Fact] // 2
    public void MenuRespawnsOnOShowsStatsAndMovesCamera()
    {
        Menu();
        var first = GC.player;
        // Money is changed after the menu loaded, so the text shows 42 only if the O respawn
        // refreshes the stats.
        PlayerPrefs.SetInt("Money", 42);
        Host.Press(KeyCode.O);
        Host.Frame();
        Assert.NotSame(first, GC.player);
        Assert.Equal(4, GC.characters.Count);
        Assert.Equal("42", TextOf("MoneyText"));
        Find<NewMainMenu>().OpenGarderobe();
        Host.RunSeconds(2f);
        // The wardrobe slides the camera to x = -20; Escape then brings it back to 0, each within
        // 0.1.
        Assert.Equal(-20f, GameCamera.instance.transform.position.x, 0.1f);
        Host.Press(KeyCode.Escape);
        Host.RunSeconds(2f);
        Assert.Equal(0f, GameCamera.instance.transform.position.x, 0.1f);
    }

    [Fact] // 3
    public void SettingsOpenCloseOnEscapeAndEditNickname()
    {
        Menu();
        Find<NewMainMenu>().OpenSettings();
        Host.RunSeconds(1f);
        Assert.NotNull(Find<SettingsEditor>());
        Host.Press(KeyCode.Escape);
        Host.RunSeconds(1f);
        Assert.Null(Find<SettingsEditor>());
        Find<NewMainMenu>().OpenSettings();
        Host.Frame();
        Named("soundButton").GetComponent<Button>().onClick.Invoke();
        // After the sound tab is clicked the other two tab buttons must share the same colour
        // block.
        Assert.Equal(Named("graphicsButton").GetComponent<Button>().colors, Named("gameButton").GetComponent<Button>().colors);
        Find<SettingsEditor>().EditNickname();
        Host.Frame();
        Named("NicknameField").GetComponent<InputField>().text = "Zed";
        // OnEnded commits the typed name onto the player's Nickname.
        Find<NicknameEditor>().OnEnded();
        Host.Frame();
        Assert.Equal("Zed", GC.player.GetComponent<Nickname>().nickName);
    }

    [Fact] // 4
    public void RoundCountsDownRunsAndEndsWithWinner()
    {
        Menu();
        var reports = Reports();
        Find<NewMainMenu>().StartGame();
        Host.RunSeconds(1.1f);
        Assert.Equal("3", TextOf("TimerText"));
        Host.RunSeconds(2f);
        // Timeline from StartGame: 1.1 s shows "3", 3.1 s shows "0:27", 31.1 s shows the winner,
        // and 33.6 s the rounds counter.
        Assert.Equal("0:27", TextOf("GameTimer"));
        Host.RunSeconds(28f);
        Assert.Equal(GC.winName + " WIN!", TextOf("WinnerText"));
        Host.RunSeconds(2.5f);
        Assert.Equal("1", TextOf("RoundsPlayed"));
        Assert.True(reports.progress.ContainsKey("ACHIEVEMENT_FIRST_ROUND_ID"));
        Find<NewMainMenu>().StartGame();
        Host.RunSeconds(1f);
        // Starting another round must hide the end panel within a second.
        Assert.False(Named("GameEndPanel").activeSelf);
    }

    [Fact] // 5
    public void EscapePausesAndResumesStopGameGoesBackToMenu()
    {
        Menu();
        Round();
        Host.Press(KeyCode.Escape);
        Host.Frame();
        // gameTime is read only after the pause frame, then must stay unchanged through a further
        // second.
        var t = GC.gameTime;
        Host.RunSeconds(1f);
        Assert.Equal(t, GC.gameTime);
        Assert.True(Named("PausePanel").activeSelf);
        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.Equal(1f, Time.timeScale);
        Find<NewMainMenu>().StopGame();
        // 3.5 s allows the trip back to the menu, after which the state is Starting again.
        Host.RunSeconds(3.5f);
        Assert.NotNull(Find<MoreGames>());
        Assert.Equal(GameController.GameState.Starting, GC.currentState);
    }

    [Fact] // 6
    public void ArmedBotDropsDeadTargetForClosestLivingHead()
    {
        Menu();
        Round();
        var cw = Bot(0).GetComponent<CharacterWeapons>();
        // Waits up to 500 frames for the bot to stop looking for a weapon and to have a target.
        for (int i = 0; i < 500 && (cw.findWeapon || cw.targetParams == null); i++) Host.Frame();
        Host.Send(Launcher(0).gameObject, "OnTriggerEnter2D", Limb(Bot(0)));
        Kill(cw.targetParams.gameObject);
        // The nearest living fighter is chosen after the kill, before any frame runs, so the dead
        // target cannot be picked.
        var closest = GC.characters.Where(c => c != Bot(0) && !Params(c).isDeath).OrderBy(c => Vector3.Distance(c.transform.position, Bot(0).transform.position)).First();
        Host.RunFrames(2);
        Assert.True(cw.usedWeapon);
        Assert.Same(closest.GetComponent<CharacterParts>().head.transform, cw.target);
        foreach (var c in GC.characters) if (c != Bot(0)) Kill(c);
        // FixedUpdate is called directly so the target clears without advancing a frame once
        // nobody else is alive.
        cw.FixedUpdate();
        Assert.Null(cw.target);
    }

    [Fact] // 7
    public void RocketLauncherPicksFiresDamagesAndDrops()
    {
        Menu();
        Round();
        var launcher = Launcher(0);
        Host.Send(launcher.gameObject, "OnTriggerEnter2D", Limb(GC.player));
        // 1.6 s is long enough for the held launcher to fire its rocket.
        Host.RunSeconds(1.6f);
        var rocket = Find<MPRocket>();
        Params(Bot(1)).health = 10;
        rocket.transform.position = Bot(1).GetComponent<CharacterParts>().spineUpper.transform.position;
        Host.Send(rocket.gameObject, "OnCollisionEnter2D", null);
        Assert.True(Params(Bot(1)).isDeath);
        // The kill counts for the player because the player holds the launcher that fired.
        Assert.Equal(1, PlayerPrefs.GetInt("Kills"));
        launcher.DropWeapon();
        // Dropping reparents the launcher under the current level.
        Assert.Same(LevelChanger.instance.currentLevel.transform, launcher.transform.parent);
    }

    [Fact] // 8
    public void PoseResetEasesLimbsHomeUntilStopped()
    {
        Menu();
        var parts = Bot(0).GetComponent<CharacterParts>();
        var head = parts.head.transform;
        head.localPosition = new Vector3(3f, 2f, 0f);
        parts.Reset();
        Host.RunSeconds(1f);
        // After one second the head has eased back to within 0.1 of home.
        Assert.Equal(0f, head.localPosition.x, 0.1f);
        parts.StopReset();
        head.localPosition = new Vector3(3f, 2f, 0f);
        Host.RunSeconds(1f);
        // Once stopped, the moved head stays put within 0.01.
        Assert.Equal(3f, head.localPosition.x, 0.01f);
    }

    [Fact] // 9
    public void CameraShakesHomeAndRotatesToAngle()
    {
        Menu();
        var cam = GameCamera.instance;
        cam.Shake(10f);
        Host.Frame();
        // A shake must move the camera off its home (0, 0, -10) within one frame.
        Assert.NotEqual(0f, Vector3.Distance(cam.transform.position, new Vector3(0f, 0f, -10f)));
        var rotator = cam.GetComponent<CameraRotator>();
        rotator.rotationAngles = new[] { Vector3.zero, new Vector3(0f, 0f, 90f) };
        rotator.currentAngle = 1;
        Host.RunSeconds(3f);
        Assert.True(Vector3.Distance(cam.transform.position, new Vector3(0f, 0f, -10f)) < 0.05f);
        // Within three seconds the shake dies out to under 0.05 and the rotation reaches 90
        // degrees within one.
        Assert.Equal(90f, cam.transform.eulerAngles.z, 1f);
    }
}

public class SingleRuleTests : SingleTest
{
    [Fact]
    public void RoundEndsAtThirtySecondsNotBefore()
    {
        Menu();
        Round();
        // 28.7 + 2.1 = 30.8 s after StartGame the round is still running; 0.4 s later, at 31.2 s,
        // it has ended.
        Host.RunSeconds(28.7f);
        Assert.Equal(GameController.GameState.InGame, GC.currentState);
        Host.RunSeconds(0.4f);
        Assert.Equal(GameController.GameState.EndLevel, GC.currentState);
        Assert.Equal(1, PlayerPrefs.GetInt("Rounds"));
    }

    [Fact]
    public void RoundEndsAtThreeDeathsWithLastAliveWinning()
    {
        Menu();
        Round();
        Kill(Bot(3)); Kill(Bot(0));
        // Two deaths are not enough; the third ends the round in the next frame.
        Host.Frame();
        Assert.Equal(GameController.GameState.InGame, GC.currentState);
        Kill(Bot(1));
        Host.Frame();
        Assert.Equal("Bot 3 WIN!", TextOf("WinnerText"));
    }

    [Fact]
    public void InterstitialEverySecondRound()
    {
        Menu();
        var shown = new int[3];
        // The interstitial counter is read after each round; 0, 1, 1 means one ad after the second
        // round and none after the first or third.
        for (int i = 0; i < 3; i++) { RoundByDeaths(); shown[i] = AdsMaster.interstitials; }
        Assert.Equal(new[] { 0, 1, 1 }, shown);
        Assert.Equal(3, PlayerPrefs.GetInt("Rounds"));
    }

    [Fact]
    public void AchievementsAtTheirThresholdsAndKillScore()
    {
        Menu();
        PlayerPrefs.SetInt("Rounds", 9);
        // Both counters sit one below a threshold, so the single player kill reaches 50 kills and
        // the round reaches 10 rounds.
        PlayerPrefs.SetInt("Kills", 49);
        var reports = Reports();
        Round();
        Kill(Bot(0), GC.player); Kill(Bot(1)); Kill(Bot(2));
        Host.RunSeconds(3f);
        Assert.Equal(new[] { "ACHIEVEMENT_FIRST_ROUND_ID", "ACHIEVEMENT_KILLS_10_ID", "ACHIEVEMENT_KILLS_50_ID", "ACHIEVEMENT_ROUNDS_10_ID" }, reports.progress.Keys.OrderBy(k => k));
        // The kills leaderboard receives the new total of 50.
        Assert.Equal(50, reports.scores["LEADERBOARD_KILLS_ID"]);
        PlayerPrefs.SetInt("Rounds", 99);
        PlayerPrefs.SetInt("Kills", 100);
        reports = Reports();
        RoundByDeaths();
        // With 100 rounds and 100 kills, eight achievements are reported in that one round.
        Assert.Equal(8, reports.progress.Count);
    }

    [Fact]
    public void OnlyThePlayersKillCounts()
    {
        Menu();
        Round();
        Kill(Bot(0), Bot(1));
        Kill(GC.player, GC.player);
        Kill(Bot(1), GC.player);
        // Of these four, only the first player kill of Bot(1) counts: a bot's kill, the player's
        // own death and a second kill of a dead fighter add nothing.
        Kill(Bot(1), GC.player);
        Assert.Equal(1, PlayerPrefs.GetInt("Kills"));
    }

    [Fact]
    public void PickupRefusedToDeadOrArmedFighter()
    {
        Menu();
        Round();
        Kill(Bot(0));
        Host.Send(Launcher(0).gameObject, "OnTriggerEnter2D", Limb(Bot(0)));
        // A dead fighter cannot pick up.
        Assert.False(Launcher(0).used);
        Host.Send(Launcher(0).gameObject, "OnTriggerEnter2D", Limb(Bot(1)));
        Host.Send(Launcher(1).gameObject, "OnTriggerEnter2D", Limb(Bot(1)));
        Assert.Same(Bot(1), Launcher(0).owner);
        // Bot(1) took the first launcher, so the second one stays unused.
        Assert.False(Launcher(1).used);
    }

    [Fact]
    public void UnarmedBotGivesUpAWeaponAfterThreeSeconds()
    {
        Menu();
        var cw = Bot(0).GetComponent<CharacterWeapons>();
        // Runs without a round; waits up to 500 frames until the bot goes for a weapon.
        for (int i = 0; i < 500 && !cw.findWeapon; i++) Host.Frame();
        var weapon = cw.target;
        Host.Send(weapon.gameObject, "OnTriggerEnter2D", Limb(GC.player));
        Host.RunSeconds(2.8f);
        // At 2.8 s the bot still chases the weapon the player took; by 3.2 s it has turned to a
        // head.
        Assert.Same(weapon, cw.target);
        Host.RunSeconds(0.4f);
        Assert.Equal("Head", cw.target.name);
    }

    [Fact]
    public void RocketHitBreaksCrateAndRocketComesBackFromThePool()
    {
        Menu();
        Round();
        var launcher = Launcher(0);
        Host.Send(launcher.gameObject, "OnTriggerEnter2D", Limb(GC.player));
        launcher.Shoot();
        var rocket = Find<MPRocket>();
        rocket.transform.position = Named("Crate").transform.position;
        Host.Send(rocket.gameObject, "OnCollisionEnter2D", null);
        // The rocket is deactivated on hit rather than destroyed.
        Assert.False(rocket.gameObject.activeSelf);
        Host.Frame();
        Assert.Null(Named("Crate"));
        launcher.Shoot();
        // The next shot reuses the same rocket instance.
        Assert.Same(rocket, Find<MPRocket>());
    }

    [Fact]
    public void BannerListParsedPictureShownAndClickOpensSite()
    {
        Menu();
        // First menu with no banner list served: frames and short sleeps let background requests
        // finish, and the Banner preference stays 0.
        for (int i = 0; i < 50; i++) { Host.Frame(); Thread.Sleep(10); }
        Assert.Equal(0, PlayerPrefs.GetInt("Banner"));
        var png = new byte[24];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(png, 0);
        png[19] = 64; png[23] = 32;
        lock (GameTest.served)
        {
            GameTest.served["http://banners.example/baners/Banners.txt"] = Encoding.UTF8.GetBytes(
                "http://img.example/a.png\nhttp://site.example/a\n---\nhttp://img.example/a.png\nhttp://site.example/b\n---\n");
            GameTest.served["http://img.example/a.png"] = png;
        }
        // Reloading the menu makes it fetch the list and picture now being served.
        Menu();
        var banner = Named("Banner");
        for (int i = 0; i < 300 && !banner.activeSelf; i++) { Host.Frame(); Thread.Sleep(10); }
        Assert.Equal(64, banner.GetComponent<RawImage>().texture.width);
        var opened = Console(() => Find<StartBanner>().ClickBanner());
        Assert.Matches("OpenURL: http://site.example/[ab]\\s*$", opened);
        // The served map is cleared so later tests start with nothing served.
        lock (GameTest.served) GameTest.served.Clear();
    }

    [Fact]
    public void EffectsToggleRememberedAcrossStarts()
    {
        Menu();
        Find<NewMainMenu>().OpenSettings();
        Host.Frame();
        Assert.True(Named("EffectsToggle").GetComponent<Toggle>().isOn);
        Named("EffectsToggle").GetComponent<Toggle>().isOn = false;
        Load("MainMenu_2");
        // The Toggle's off state must survive a scene reload.
        Assert.False(Named("EffectsToggle").GetComponent<Toggle>().isOn);
    }

    [Fact]
    public void ClassicMenuExitAndSettingsPanelsIgnoreClicksMidChangeThenQuit()
    {
        Load(Scenes.classicMenuScene);
        var menu = Find<MainMenu>();
        menu.OpenExit();
        Host.Frame();
        // Asked while the exit panel is still changing, the main menu request is ignored.
        menu.OpenMainMenu();
        Host.RunSeconds(1.2f);
        Assert.False(Named("MainPanel").activeSelf);
        Assert.True(Named("ExitPanel").activeSelf);
        menu.OpenSettings();
        Host.RunSeconds(1.2f);
        Assert.True(Named("SettingsPanel").activeSelf);
        // ConfirmExit writes "Application.Quit" to the console, captured here.
        Assert.Contains("Application.Quit", Console(menu.ConfirmExit));
    }
}
