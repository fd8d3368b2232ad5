// Multiplayer jobs (10-21 of JOBS.md) and the rules they rest on, played through example/'s scenes.
using System.Linq;
using System.Reflection;
using garlavio.ad;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Each test starts from the scene builders that GameTest's constructor registers, drives the game
/// only through Host and PhotonHost calls, and reads the outcome back from the active scene, Photon
/// state, PlayerPrefs and private fields.
/// </summary>
public class MultiplayerTests : GameTest
{
    /// <summary>
    /// Room properties that mark a room as this game's; the quick match tests tell rooms apart by
    /// them, and a room that quick match creates is expected to carry game=stickman3 as well.
    /// </summary>
    static Hashtable Ours() => new Hashtable { { "game", "stickman3" } };
    static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// Lists every live MPCharacterParams, our own fighter included; Bots keeps only the ones whose
    /// MPCharacterController has isAI set.
    /// </summary>
    static MPCharacterParams[] Fighters => Host.Behaviours().OfType<MPCharacterParams>().ToArray();
    static MPCharacterParams[] Bots => Fighters.Where(f => f.GetComponent<MPCharacterController>().isAI).ToArray();
    static Collider2D Head(Component f) => f.GetComponent<CharacterParts>().head.GetComponent<Collider2D>();
    /// <summary>
    /// Returns the first object with that exact name that carries a behaviour; First throws when
    /// there is none, so a missing scene object fails the test at the lookup.
    /// </summary>
    static GameObject Named(string name) => Host.Behaviours().Select(b => b.gameObject).First(o => o.name == name);
    /// <summary>
    /// Reads a private instance field by reflection so tests can check UI references the game keeps
    /// private; if no field has that name, GetField gives null and the call throws.
    /// </summary>
    static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    static void Connect()
    {
        PhotonNetwork.ConnectUsingSettings("0.2");
        Host.Frame();
    }

    // As example/Program.cs starts a multiplayer scene: connected, in a room of our own.
    static void InRoom(string scene)
    {
        Connect();
        // The room is created before the scene loads, so the scene's first frame already runs
        // inside a four-player room.
        PhotonNetwork.CreateRoom("Example", new RoomOptions { MaxPlayers = 4 }, new TypedLobby());
        Load(scene);
    }

    // In a room a remote master hosts.
    static void Joined(string scene)
    {
        // The remote room is registered before Connect and JoinRoom so that a room with that name
        // exists when the join is asked for.
        PhotonHost.AddRemoteRoom("Hosted", Ours(), true, false, 4);
        Connect();
        PhotonNetwork.JoinRoom("Hosted");
        Load(scene);
    }

    // MPMenu reached before the connection was up: connected, no quick match run yet.
    static MPMainMenu Menu(string roomName)
    {
        // The load is only queued here, so the Host.Frame inside Connect also runs MPMenu's first
        // frame; the room name then goes into the first InputField that Find returns.
        Host.LoadScene("MPMenu");
        Connect();
        Find<InputField>().text = roomName;
        return Find<MPMainMenu>();
    }

    // A match past its countdown.
    static void Match()
    {
        InRoom("MPLevel_1");
        // 3.1 seconds is just past the countdown; MatchSeatsBotsCountsDownAndListsKills checks
        // that the state is InGame at this point.
        Host.RunSeconds(3.1f);
    }

    /// <summary>
    /// Sends the fighter's head collider to the object named KillZone as an OnTriggerEnter2D
    /// message, in place of a physics contact.
    /// </summary>
    static void Kill(Component fighter) => Host.Send(Named("KillZone"), "OnTriggerEnter2D", Head(fighter));

    [Fact]
    public void StartMultiplayerQuickMatchesIntoLobby()
    {
        Load("MainMenu_2");
        Find<NewMainMenu>().StartMultiplayer();
        // No remote room is registered, so 1.2 seconds of frames are expected to bring the quick
        // match into MPLobby with this client as master.
        Host.RunSeconds(1.2f);
        Assert.Equal("MPLobby", Scene);
        Assert.True(PhotonNetwork.isMasterClient);
    }

    [Fact]
    public void CreateGameMakesClosedRoomWithTypedName()
    {
        var menu = Menu("Arena");
        // The first Toggle in the menu is switched off before creating, and the asserts then
        // expect a room that is open but not visible.
        Find<Toggle>().isOn = false;
        menu.CreateGame();
        Host.Frame();
        Assert.Equal("MPLobby", Scene);
        Assert.Equal("Arena", PhotonNetwork.room.Name);
        Assert.True(PhotonNetwork.room.IsOpen && !PhotonNetwork.room.IsVisible);
    }

    [Fact]
    public void LobbySpawnsFighterCountsDownAndStartsOnL()
    {
        InRoom("MPLobby");
        var lobby = Find<MPLobby>();
        Assert.True(lobby.player.GetComponent<PhotonView>().isMine);
        Host.RunSeconds(1f);
        // After one simulated second the label is expected to read 13s; the expected text includes
        // the newline between the words and the count.
        Assert.Equal("WAITING PLAYERS \n13s", Get<Text>(lobby, "waitingPlayers").text);
        lobby.StartingGame();
        Assert.True(Get<Text>(lobby, "timerLabel").gameObject.activeSelf);
        // StartingGame shows the timer label; pressing L then and running 2.1 seconds of frames
        // are expected to load MPLevel_1.
        Host.Press(KeyCode.L);
        Host.RunSeconds(2.1f);
        Assert.Equal("MPLevel_1", Scene);
    }

    [Fact]
    public void MatchSeatsBotsCountsDownAndListsKills()
    {
        InRoom("MPLevel_1");
        // With only this client in a four-player room, three bots are expected, in the order in
        // which Fighters lists them.
        Assert.Equal(new[] { "Bot 4", "Bot 3", "Bot 2" }, Bots.Select(b => b.GetComponent<MPNickname>().nickName));
        Host.RunSeconds(3.1f);
        Assert.Equal(MPGame.GameState.InGame, MPGame.instance.gameState);
        // 3.1 seconds in, the round clock is expected to read 0:29 and our leaderboard row to show
        // no kills.
        Assert.Equal("0:29", Get<Text>(MPGame.instance, "gameTimer").text);
        Assert.Equal(" | 0 Kill", MPGame.instance.leaderBoard.GetComponentsInChildren<Text>()[0].text);
        MPGame.instance.Pause();
        Assert.True(Get<GameObject>(MPGame.instance, "pausePanel").activeSelf);
    }

    [Fact]
    public void AutomaticPickedUpShootsBulletsThatDamageForShooter()
    {
        Match();
        var me = MPGame.instance.player;
        var gun = Find<MPAutomatic>();
        // Our fighter's head entering the gun's pick-up trigger is expected to make that gun its
        // weapon.
        Host.Send(gun.pickUpTrigger, "OnTriggerEnter2D", Head(me.transform));
        Assert.Same(gun, me.GetComponent<MPCharacterWeapons>().weapon);
        // 0.35 seconds of frames are expected to fire at least one bullet, owned by our Photon
        // player ID.
        Host.RunSeconds(0.35f);
        var bullet = Find<MPBullet>();
        Assert.Equal(PhotonNetwork.player.ID, bullet.idOwner);
        var bot = Bots[0];
        // A bullet that hits a bot's head is expected to leave the bot with 75 health.
        Host.Send(bullet.gameObject, "OnCollisionEnter2D", new Collision2D(Head(bot), new ContactPoint2D(Vector2.zero, Vector2.up)));
        Assert.Equal(75, bot.health);
        var crate = Named("Crate");
        // Waits 0.3 seconds for a fresh bullet, sends it against the crate at the given contact
        // point, then runs a frame so that a destroy can take effect before the caller checks.
        void Miss(Vector2 at)
        {
            Host.RunSeconds(0.3f);
            Host.Send(Find<MPBullet>().gameObject, "OnCollisionEnter2D", new Collision2D(crate.GetComponent<Collider2D>(), new ContactPoint2D(at, Vector2.up)));
            Host.Frame();
        }
        // A contact 3 units below the crate's position leaves the crate standing, and a contact at
        // its position destroys it, so the result depends on where the bullet lands.
        Miss(crate.transform.position + Vector3.down * 3f);
        Assert.True(crate);
        Miss(crate.transform.position);
        Assert.False(crate);
    }

    [Fact]
    public void KillZoneKillsAndSpikesHurtAndThrowUp()
    {
        Match();
        var bots = Bots;
        Kill(bots[0]);
        Assert.True(bots[0].isDeath);
        var limb = bots[1].GetComponent<CharacterParts>().spineLower;
        // The spikes are hit with the lower spine rather than the head; they are expected to leave
        // the bot at 60 health and to send that limb upward.
        Host.Send(Named("Spikes"), "OnTriggerEnter2D", limb.GetComponent<Collider2D>());
        Assert.Equal(60, bots[1].health);
        Assert.True(limb.velocity.y > 0f);
    }

    [Fact]
    public void HeadForcerPushesHarderNearerTheGround()
    {
        InRoom("MPLobby");
        var head = MPLobby.instance.player.GetComponent<CharacterParts>().head;
        // Puts the head at height y with zero velocity and runs one frame, so the vertical
        // velocity returned is what that frame added.
        float Push(float y)
        {
            head.transform.position = new Vector3(0f, y, 0f);
            head.velocity = Vector2.zero;
            Host.Frame();
            return head.velocity.y;
        }
        // At -1.5 the push is expected to be stronger than at 0.5, both pushes are upward, and at
        // 5 there is no push at all.
        float near = Push(-1.5f), far = Push(0.5f);
        Assert.True(near > far && far > 0f);
        Assert.Equal(0f, Push(5f));
    }

    [Fact]
    public void PlayerIdPastTheSpawnPointsWrapsToTheFirst()
    {
        InRoom("MPLevel_1");
        // Four remote players join and then leave, so the late player's ID falls past the level's
        // spawn points; after two seconds its fighter is expected to stand at spawn point 0.
        for (int i = 0; i < 4; i++) PhotonHost.RemoveRemotePlayer(PhotonHost.AddRemotePlayer("P" + i));
        var late = PhotonHost.Instantiate(PhotonHost.AddRemotePlayer("Late"), "MPFighter", Vector3.zero);
        Host.RunSeconds(2f);
        Assert.True(Vector3.Distance(late.transform.position, MPGame.instance.currentLevel.spawnPoints[0].position) < 0.1f);
    }

    [Fact]
    public void ClientFollowsPoseMasterStreams()
    {
        Joined("MPLevel_1");
        var gun = Find<MPAutomatic>();
        var sync = Find<MPSyncObject>();
        var crate = sync.gameObject;
        // On a client both bodies are expected to be kinematic, so they move only to the poses the
        // master streams.
        Assert.True(gun.rb.isKinematic && crate.GetComponent<Rigidbody2D>().isKinematic);
        // Each stream is a position followed by an angle; 40 frames are expected to bring the gun
        // and the crate within 0.01 of the positions sent.
        PhotonHost.Receive(gun.photonView, new object[] { new Vector2(5f, 5f), 0f });
        PhotonHost.Receive(sync.photonView, new object[] { new Vector2(-3f, 2f), 45f });
        Host.RunFrames(40);
        Assert.True(Vector2.Distance(gun.rb.position, new Vector2(5f, 5f)) < 0.01f);
        Assert.True(Vector2.Distance(crate.transform.position, new Vector2(-3f, 2f)) < 0.01f);
    }

    [Fact]
    public void NicknamesOwnWhiteBotsRedDeadThenBack()
    {
        // The nickname is stored before the match starts, so our fighter's first TextMesh is
        // expected to show it.
        PlayerPrefs.SetString("Nickname", "Neo");
        Match();
        var mine = MPGame.instance.player.GetComponentsInChildren<TextMesh>()[0];
        Assert.Equal(("Neo", Color.white), (mine.text, mine.color));
        var bot = Bots[0];
        var label = bot.GetComponentsInChildren<TextMesh>()[0];
        Kill(bot);
        Assert.Equal(("dead", Color.red), (label.text, label.color));
        // After Reset the bot's label gets its name back but stays red, the colour bots carry
        // here.
        bot.Reset();
        Assert.Equal(("Bot 4", Color.red), (label.text, label.color));
    }

    [Fact]
    public void JumpButtonMakesOwnFighterJump()
    {
        InRoom("MPLobby");
        var spine = MPLobby.instance.player.GetComponent<CharacterParts>().spineUpper;
        // A null event is passed, so the down handler must work without reading it; no upward
        // velocity is expected at once, and above 50 after 0.15 seconds.
        Find<MPJumpButton>().OnPointerDown(null);
        Assert.Equal(0f, spine.velocity.y);
        Host.RunSeconds(0.15f);
        Assert.True(spine.velocity.y > 50f);
    }

    [Fact]
    public void MatchNobodyStartedLeavesAfter30s()
    {
        Joined("MPLevel_1");
        // At 29 seconds the client is still in the level; by 31.2 seconds it is expected to be
        // back in MainMenu_2 and out of the room.
        Host.RunSeconds(29f);
        Assert.Equal("MPLevel_1", Scene);
        Host.RunSeconds(2.2f);
        Assert.Equal("MainMenu_2", Scene);
        Assert.False(PhotonNetwork.inRoom);
    }

    [Fact]
    public void LevelChangerShowsNextLevelHidesOldAndFades()
    {
        InRoom("MPLevel_1");
        var changer = MPLevelChanger.instance;
        var old = changer.currentLevel;
        // Switches to level index 0 with view ID 900; 0.3 seconds later the old level is expected
        // to be playing HideLevel and the background to be partly transparent.
        changer.ChangeLevel(0, 900);
        Host.RunSeconds(0.3f);
        Assert.Equal("HideLevel", old.anim.state);
        Assert.True(Get<SpriteRenderer>(changer, "backgroundSprite").color.a < 1f);
        Host.RunSeconds(2f);
        // By 2.3 seconds the new level is expected to be playing ShowLevel with view ID 900, the
        // old level to be destroyed and the background to be opaque again.
        Assert.Equal(("ShowLevel", 900, false), (changer.currentLevel.anim.state, changer.currentLevel.GetComponent<PhotonView>().viewID, (bool)old));
        Assert.Equal(1f, Get<SpriteRenderer>(changer, "backgroundSprite").color.a);
        // With idLevel at 1, the next level is expected to be 0.
        changer.idLevel = 1;
        Assert.Equal(0, changer.GetNextLevel());
    }

    [Fact]
    public void LobbyAloneFallsBackToSinglePlayRound()
    {
        InRoom("MPLobby");
        // Alone in the lobby for 17.5 seconds, the client is expected to be back in MainMenu_2 and
        // out of the room, with AutoStartSingle at 0 and GameController not left in Starting.
        Host.RunSeconds(17.5f);
        Assert.Equal("MainMenu_2", Scene);
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal(0, PlayerPrefs.GetInt("AutoStartSingle"));
        Assert.NotEqual(GameController.GameState.Starting, GameController.instance.currentState);
    }

    [Fact]
    public void LobbyWithTwoPlayersMasterStartsClosedMatch()
    {
        InRoom("MPLobby");
        PhotonHost.AddRemotePlayer("Bob");
        // With a second player present, the lobby is expected to still be up at 14.5 seconds and
        // to have moved to MPLevel_1 by 17.5 seconds, with the room closed.
        Host.RunSeconds(14.5f);
        Assert.Equal("MPLobby", Scene);
        Host.RunSeconds(3f);
        Assert.Equal("MPLevel_1", Scene);
        Assert.False(PhotonNetwork.room.IsOpen);
    }

    [Fact]
    public void JoiningPlayerGetsMasterTimeAndLeavesStartToMaster()
    {
        Joined("MPLobby");
        var lobby = Find<MPLobby>();
        // After an RPC carrying 10 and one frame, the label is expected to read 4s; eight more
        // seconds leave this non-master client still in the lobby.
        lobby.photonView.RPC("RPCSendTime", PhotonTargets.All, 10f);
        Host.Frame();
        Assert.Equal("WAITING PLAYERS \n4s", Get<Text>(lobby, "waitingPlayers").text);
        Host.RunSeconds(8f);
        Assert.Equal("MPLobby", Scene);
    }

    [Fact]
    public void QuickMatchJoinsOpenRoomOfThisGame()
    {
        // The room without Ours() properties is expected to be passed over and the one with them
        // to be joined within a frame.
        PhotonHost.AddRemoteRoom("Other", null, true, true, 4);
        PhotonHost.AddRemoteRoom("Ours", Ours(), true, true, 4);
        Menu("").QuickMatch();
        Host.Frame();
        Assert.Equal(("Ours", "MPLobby"), (PhotonNetwork.room.Name, Scene));
    }

    [Fact]
    public void QuickMatchCreatesRoomWhenNoneFits()
    {
        PhotonHost.AddRemoteRoom("Other", null, true, true, 4);
        // Neither registered room is expected to fit, so quick match should make a new room that
        // carries the game property; two frames are run before the check.
        PhotonHost.AddRemoteRoom("Full", Ours(), true, true, 1);
        Menu("").QuickMatch();
        Host.RunFrames(2);
        Assert.Equal("MPLobby", Scene);
        Assert.DoesNotContain(PhotonNetwork.room.Name, new[] { "Other", "Full" });
        Assert.Equal("stickman3", PhotonNetwork.room.CustomProperties["game"]);
    }

    [Fact]
    public void TakenRoomNameLoadsNothing()
    {
        // A remote room already named Arena is expected to make CreateGame fail, leaving MPMenu up
        // and no room entered after three frames.
        PhotonHost.AddRemoteRoom("Arena", Ours(), true, false, 4);
        Menu("Arena").CreateGame();
        Host.RunFrames(3);
        Assert.Equal("MPMenu", Scene);
        Assert.False(PhotonNetwork.inRoom);
    }

    [Fact]
    public void JoinToContreteGameByNameNotByWrongName()
    {
        PhotonHost.AddRemoteRoom("Friends", Ours(), true, false, 4);
        // A wrong name is expected to leave the menu up with no room joined; the same menu object
        // then joins Friends once the field holds that name.
        var menu = Menu("Nope");
        menu.JoinToContreteGame();
        Host.RunFrames(3);
        Assert.Equal("MPMenu", Scene);
        Find<InputField>().text = "Friends";
        menu.JoinToContreteGame();
        Host.Frame();
        Assert.Equal(("Friends", "MPLobby"), (PhotonNetwork.room.Name, Scene));
    }

    [Fact]
    public void DeadFighterPicksNothingUpLivingBotDoes()
    {
        Match();
        var me = MPGame.instance.player;
        var gun = Find<MPAutomatic>();
        // Our fighter is killed first, so its head in the trigger is expected to leave the gun
        // unused; a living bot's head then picks the gun up.
        Kill(me.transform);
        Host.Send(gun.pickUpTrigger, "OnTriggerEnter2D", Head(me.transform));
        Assert.False(gun.isUsed);
        var bot = Bots[0];
        Host.Send(gun.pickUpTrigger, "OnTriggerEnter2D", Head(bot));
        Assert.Same(gun, bot.GetComponent<MPCharacterWeapons>().weapon);
    }

    [Fact]
    public void KillCreditGoesToKillerAndKillZoneCreditsNobody()
    {
        Match();
        var bob = PhotonHost.AddRemotePlayer("Bob");
        var bots = Bots;
        // 9999 damage with a killer's ID credits that player and the KillZone death credits
        // nobody, so each score is expected at 1, with the Kills pref counting our single kill and
        // our row turning yellow.
        bots[0].Damage(9999, PhotonNetwork.player.ID);
        bots[1].Damage(9999, bob.ID);
        Kill(bots[2]);
        Host.Frame();
        Assert.Equal((1, 1, 1), (PhotonNetwork.player.GetScore(), bob.GetScore(), PlayerPrefs.GetInt("Kills")));
        Assert.Equal(Color.yellow, MPGame.instance.leaderBoard.GetComponentsInChildren<Text>()[0].color);
    }

    [Fact]
    public void MatchEndsByDeathsFastWithoutAd()
    {
        Match();
        var reports = Reports();
        // Two kills leave the match running; the third ends it, and 4 seconds later one round is
        // expected to be counted, AD to be 1 with no interstitial shown, the fast-round
        // achievement to be reported and the leaderboard scene to be up.
        foreach (var bot in Bots.Take(2)) Kill(bot);
        Host.Frame();
        Assert.Equal(MPGame.GameState.InGame, MPGame.instance.gameState);
        Kill(Bots[2]);
        Host.RunSeconds(4f);
        Assert.Equal((1, 1, 0), (PlayerPrefs.GetInt("Rounds"), PlayerPrefs.GetInt("AD"), AdsMaster.interstitials));
        Assert.True(reports.progress.ContainsKey("ACHIEVEMENT_FAST_ROUND_ID"));
        Assert.Equal(Scenes.leaderboardScene, Scene);
    }

    [Fact]
    public void MatchEndsByTimeWithEverySecondAd()
    {
        // AD starts at 1, so a match that ends on time is expected to show one interstitial and
        // put AD back to 0; a round that lasts past 29.5 seconds gets no fast-round report.
        PlayerPrefs.SetInt("AD", 1);
        Match();
        var reports = Reports();
        Host.RunSeconds(29.5f);
        Assert.Equal(MPGame.GameState.InGame, MPGame.instance.gameState);
        Host.RunSeconds(4f);
        Assert.Equal((1, 0, 1), (PlayerPrefs.GetInt("Rounds"), PlayerPrefs.GetInt("AD"), AdsMaster.interstitials));
        Assert.False(reports.progress.ContainsKey("ACHIEVEMENT_FAST_ROUND_ID"));
    }

    [Fact]
    public void MatchLeavesWhenFewerThanTwoPlayersLeft()
    {
        Connect();
        // The room is created by hand rather than through InRoom so that Bob and Ann are in it
        // before the level loads; losing Bob still leaves two players and the level stays, while
        // losing Ann leaves one and sends the client to MainMenu_2.
        PhotonNetwork.CreateRoom("Example", new RoomOptions { MaxPlayers = 4 }, new TypedLobby());
        var bob = PhotonHost.AddRemotePlayer("Bob");
        var ann = PhotonHost.AddRemotePlayer("Ann");
        Load("MPLevel_1");
        PhotonHost.RemoveRemotePlayer(bob);
        Host.RunSeconds(1.5f);
        Assert.Equal("MPLevel_1", Scene);
        PhotonHost.RemoveRemotePlayer(ann);
        Host.RunSeconds(1.5f);
        Assert.Equal("MainMenu_2", Scene);
    }
}
