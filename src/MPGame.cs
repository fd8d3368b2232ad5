/*
 * Runs one networked round. On Start each client spawns its own character, the master client fills
 * the room up to four characters with bots, and every client marks itself ready by joining the
 * blue team. The master polls readiness in Update and, once all players are blue, calls
 * RPCMakeGame so every client counts down, enables physics and gathers the tagged characters into
 * characters and charParams. During the 30-second round the master counts deaths, refreshes the
 * leaderboard over RPC and ends the level when time runs out or at most one character is alive;
 * IEndLevel then slows time, reports stats and has the master load the next level. Losing the
 * connection, leaving the room or dropping below two players returns the client to the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using garlavio.ad;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class MPGame : Photon.MonoBehaviour
{
    public GameState gameState;
    public static MPGame instance;
    public GameObject player;
    /// <summary>
    /// Set by the master to the most recent living character seen during the death count.
    /// </summary>
    [HideInInspector] public MPCharacterParams lastAlived;

    [Header("UI")]
    [SerializeField] private Timer timer;
    [SerializeField] private Text gameTimer;
    [SerializeField] private FadeGroup gameUI;
    [SerializeField] private GameObject pausePanel;
    [SerializeField] private GameObject loadingPlayers;
    [HideInInspector] public float gameTime;

    [SerializeField] public LevelInfo currentLevel;
    [SerializeField] public GameObject leaderBoard;
    [SerializeField] public GameObject leaderBoardText;
    [SerializeField] private string nextLevelName;
    [SerializeField] private Stick joyStick;
    

    /// <summary>
    /// Filled in IStartGame from all "Player"-tagged objects; charParams holds their
    /// MPCharacterParams at the same indexes.
    /// </summary>
    public List<GameObject> characters = new List<GameObject>();
    private List<MPCharacterParams> charParams = new List<MPCharacterParams>();

    public List<GameObject> skins = new List<GameObject>();

    /// <summary>
    /// Death count at the last leaderboard refresh, so the RPC is sent only when the count grows.
    /// </summary>
    int lastDeadPlayers = 0;

    void Start ()
	{
        Time.timeScale = 1;
        instance = this;

        // The prefab is chosen by name from skins using the saved "Skin" index. Spawn height rises
        // 5 units per counted player, e.g. 20 when two are counted.
        player = PhotonNetwork.Instantiate(skins[PlayerPrefs.GetInt("Skin")].name,
                        new Vector3(0, 10 + PhotonNetwork.countOfPlayers * 5, 0),
                        Quaternion.identity, 0);

        var chColor = player.GetComponent<CharacterColor>();
        if (chColor != null)
        {
            player.GetComponent<CharacterColor>().SetColor(PhotonNetwork.player.ID);
        }

        if (PhotonNetwork.isMasterClient)
        {
            var humans = PhotonNetwork.playerList.Length;
            // Tops the room up to four characters. With one human, i runs 0 to 2, so the bots get
            // instantiation data 4, 3 and 2 and colors 3, 2 and 1.
            for (int i = 0; i < 4 - humans; i++)
            {
                object[] data = new object[] { 4-i };

                GameObject enemy = PhotonNetwork.Instantiate("MPBot", new Vector3(0, 10 + PhotonNetwork.countOfPlayers * 5, 0),
                       Quaternion.identity, 0, data);
                characters.Add(enemy);

                var botColor = enemy.GetComponent<CharacterColor>();
                if (botColor != null)
                {
                    enemy.GetComponent<CharacterColor>().SetColor((int)data[0] - 1);
                }
            }
        }
        UpdateLeaderboard();
        player.GetComponent<MPCharacterController>().joyStick = joyStick;

        // The blue team acts as the ready flag that the master counts in Update; IEndLevel resets
        // it to none.
        PhotonNetwork.player.SetTeam(PunTeams.Team.blue);
    }

    [PunRPC]
    public void UpdateLeaderboard()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed while the old
        // entries are removed.
        for (int i = 0; i < leaderBoard.transform.childCount; i++)
        {
            Destroy(leaderBoard.transform.GetChild(i).gameObject);
        }

        PhotonPlayer[] players = PhotonNetwork.playerList;


        // The highlight goes to the first player with the highest score, because only a strictly
        // greater score replaces it. When every score is zero, nothing is highlighted.
        int ind = 0;
        int max = 0;
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].GetScore() > max)
            {
                ind = i;
                max = players[i].GetScore();
            }
        }

        for (int i = 0; i < players.Length; i++)
        {
            GameObject playerObject = Instantiate(leaderBoardText);
            playerObject.transform.SetParent(leaderBoard.transform, false);
            playerObject.transform.localScale = Vector3.one;
            
            playerObject.GetComponent<Text>().text = players[i].NickName + " | " + players[i].GetScore() + " Kill";
            if (ind == i && max!=0)
            {
                playerObject.GetComponent<Text>().color = Color.yellow;
            }
        }

        leaderBoard.GetComponent<GridLayoutGroup>().SetLayoutHorizontal();
    }

    
    public void Update()
    {
        if (gameState == GameState.WaitingPlayers || gameState == GameState.Starting)
        {
            // If the round has not begun within 30 seconds of waiting or starting, the client
            // leaves to the main menu.
            disconectTimer += Time.deltaTime;
            if(disconectTimer >= 30)
            {
                StartCoroutine(IDisconect());
            }
        }

        if (PhotonNetwork.isMasterClient)
		{
            if (Input.GetKeyDown(KeyCode.L))
            {
                photonView.RPC("RPCEndLevel", PhotonTargets.AllBuffered);
            }

            if (gameState == GameState.WaitingPlayers)
            {
                var players = PhotonNetwork.playerList;
                int ready = 0;
                for (int i = 0; i < players.Length; i++)
                {
                    if(players[i].GetTeam() == PunTeams.Team.blue)
                    {
                        ready += 1;
                    }
                }

                Debug.Log("Players: " + players.Length + "            Ready: " + ready);

                // All players blue means every client has reached the end of its Start.
                // RPCMakeGame moves everyone to Starting, which also ends this check.
                if(ready == players.Length)
                {
                    photonView.RPC("RPCMakeGame", PhotonTargets.All);
                }
            }
        }

        if (gameState == GameState.InGame)
        {
            gameTime += Time.deltaTime;

            // Shows the remaining time as minutes:seconds; e.g. gameTime 5.4 leaves 24 and gives
            // the text "0:24".
            gameTimer.text = string.Format("{0}:{1:00}", (int)(30 - gameTime) / 60, (int)(30 - gameTime) % 60);

            if (gameTime >= 30)
            {
                if (PhotonNetwork.isMasterClient)
                {
                    photonView.RPC("RPCEndLevel", PhotonTargets.AllBuffered);    
                }
            }

            // With fewer than two gathered characters, the client returns to the main menu.
            if(characters.Count < 2)
            {
                StartCoroutine(IDisconect());
            }

            if (PhotonNetwork.isMasterClient)
            {
                int deadPlayers = 0;
                for (int i = 0; i < characters.Count; i++)
                {
                    var chParams = charParams[i];
                    if (chParams.isDeath)
                    {
                        deadPlayers += 1;
                    }
                    else
                    {
                        lastAlived = chParams;
                    }
                }

                // The RPC is buffered so that players joining later also replay the refresh.
                if(deadPlayers > lastDeadPlayers)
                {
                    lastDeadPlayers = deadPlayers;
                    photonView.RPC("UpdateLeaderboard", PhotonTargets.AllBuffered);
                }
                
                Debug.Log(deadPlayers);

                // Ends the round when at most one character is alive, e.g. 3 dead out of 4.
                if (deadPlayers >= characters.Count - 1)
                {
                    photonView.RPC("RPCEndLevel", PhotonTargets.AllBuffered);
                }
            }
        }
        else
        {
            gameTimer.text = string.Empty;
        }
    }

    [PunRPC]
    void RPCEndLevel()
    {
        gameState = GameState.EndLevel;
        StartCoroutine(IEndLevel());
    }

    [PunRPC]
    void RPCMakeGame()
    {
        gameState = GameState.Starting;
        StartCoroutine(IStartGame());
    }

    /// <summary>
    /// Lowers the time scale from 1 by 0.02 per frame, about 50 frames. It then freezes every
    /// gathered body, reports saved stats, and leaves loading the next level to the master.
    /// </summary>
    IEnumerator IEndLevel()
    {
        if (PhotonNetwork.isMasterClient)
        {
            var players = PhotonNetwork.playerList;
            for (int i = 0; i < players.Length; i++)
            {
                players[i].SetTeam(PunTeams.Team.none);
            }
        }
        
        gameUI.Fade(0.1f);
        WinText.instance.Show();
        for (float timeScale = 1; timeScale > 0; timeScale-=0.02f)
        {
            Time.timeScale = timeScale;
            yield return null;
        }
        
        // WaitForSecondsRealtime ignores Time.timeScale, which is near zero at this point.
        yield return new WaitForSecondsRealtime(1);

        for (int i = 0; i < charParams.Count; i++)
        {
            MPPhysicsController physController = charParams[i].GetComponent<MPPhysicsController>();
            physController.DisablePhysics();
        }

        Time.timeScale = 0;
        yield return new WaitForSecondsRealtime(0.3f);
        Time.timeScale = 1;
        Loading.instance.Show();

        // The round count is stored locally and checked against 10, 50 and 100. Each report sets
        // full progress and ignores its result.
        PlayerPrefs.SetInt("Rounds", PlayerPrefs.GetInt("Rounds") + 1);
        int rounds = PlayerPrefs.GetInt("Rounds");
        if (rounds >= 10)
        {
            Social.ReportProgress("ACHIEVEMENT_ROUNDS_10_ID", 100, (bool success) => { });
        }
        if (rounds >= 50)
        {
            Social.ReportProgress("ACHIEVEMENT_ROUNDS_50_ID", 100, (bool success) => { });
            Social.ReportProgress("ACHIEVEMENT_ROUNDS_50_EXTRA_ID", 100, (bool success) => { });
        }
        if (rounds >= 100)
        {
            Social.ReportProgress("ACHIEVEMENT_ROUNDS_100_ID", 100, (bool success) => { });
        }

        int kills = PlayerPrefs.GetInt("Kills");
        if (kills >= 10)
        {
            Social.ReportProgress("ACHIEVEMENT_KILLS_10_ID", 100, (bool success) => { });
        }
        if (kills >= 50)
        {
            Social.ReportProgress("ACHIEVEMENT_KILLS_50_ID", 100, (bool success) => { });
        }
        if (kills >= 100)
        {
            Social.ReportProgress("ACHIEVEMENT_KILLS_100_ID", 100, (bool success) => { });
        }

        Social.ReportScore(PlayerPrefs.GetInt("Kills"), "LEADERBOARD_KILLS_ID", (bool success) => { });
        Social.ReportProgress("ACHIEVEMENT_FIRST_ROUND_ID", 100, (bool success) => { });

        // Rounds that end within 10 seconds of play count for the fast-round achievement.
        if (gameTime <= 10)
        {
            Social.ReportProgress("ACHIEVEMENT_FAST_ROUND_ID", 100, (bool success) => { });
        }

        // A stored 0 becomes 1 and no ad is shown. A stored 1 or more resets to 0 and shows an
        // interstitial, so an ad appears at every second round end.
        int adCount = PlayerPrefs.GetInt("AD");
        if (adCount >= 1)
        {
            PlayerPrefs.SetInt("AD", 0);
            AdsMaster.ShowInterstitial(null, null);
        }
        else
        {
            adCount += 1;
            PlayerPrefs.SetInt("AD", adCount);
        }

        yield return new WaitForSecondsRealtime(1);        
        // Only the master sends the buffered load RPC, so the scene change is issued once for all
        // clients.
        if (PhotonNetwork.isMasterClient)
        {
            photonView.RPC("RPCLoadNextLevel", PhotonTargets.AllBuffered);
        }
    }

    [PunRPC]
    void RPCLoadNextLevel()
    {
        PhotonNetwork.LoadLevel(nextLevelName);
    }

    IEnumerator IStartGame()
    {
        // Both lists are cleared before the 3-second countdown and refilled afterwards from the
        // tagged objects. Only characters present when the countdown ends take part.
        loadingPlayers.SetActive(false);

        charParams.Clear();
        characters.Clear();

        timer.Play(3, 0.5f);
        yield return new WaitForSecondsRealtime(3);

        PlayersState(true);

        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        characters.AddRange(players);
        for (int i = 0; i < characters.Count; i++)
        {
            MPCharacterParams chParams = characters[i].GetComponent<MPCharacterParams>();
            chParams.Reset();
            charParams.Add(chParams);
        }
        gameState = GameState.InGame;

        gameUI.gameObject.SetActive(true);
        gameTimer.gameObject.SetActive(true);
        
        gameUI.UnFade(0.1f);
    }

    /// <summary>
    /// The false branch pairs the i-th tagged object with the i-th Photon player and uses that
    /// player's ID as the spawn index. IStartGame passes true, which turns physics on and stops the
    /// parts' reset.
    /// </summary>
    public void PlayersState(bool actived, int levelID = 0)
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

        if (!actived)
        {
            for (int i = 0; i < players.Length; i++)
            {
                MPPhysicsController physController = players[i].GetComponent<MPPhysicsController>();

                physController.DisablePhysics();

                int playerID = PhotonNetwork.playerList[i].ID;

                Vector3 startPos = currentLevel.spawnPoints[playerID].position;
                physController.Move(startPos);
                players[i].GetComponent<CharacterParts>().Reset();
            }
        }
        else
        {
            for (int i = 0; i < players.Length; i++)
            {
                MPPhysicsController physController = players[i].GetComponent<MPPhysicsController>();
                physController.EnablePhysics();
                players[i].GetComponent<CharacterParts>().StopReset();
            }
        }
    }

    /// <summary>
    /// Photon calls this by name. A room with fewer than two players sends this client back to the
    /// menu.
    /// </summary>
    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        PhotonPlayer[] players = PhotonNetwork.playerList;
        if (players.Length < 2)
        {
            StartCoroutine(IDisconect());
        }
    }

    /// <summary>
    /// Shared exit path: shows the loading screen, waits one scaled second, loads the main menu
    /// scene, then disconnects.
    /// </summary>
    IEnumerator IDisconect()
    {
        Loading.instance.Show();
        yield return new WaitForSeconds(1);
        SceneManager.LoadScene("MainMenu_2");
        PhotonNetwork.Disconnect();
    }

    public void OnDisconnectedFromPhoton()
    {
        StartCoroutine(IDisconect());
    }

    public void OnLeftLobby()
    {
        StartCoroutine(IDisconect());
    }

    public void OnLeftRoom()
    {
        StartCoroutine(IDisconect());
    }

    public enum GameState
    {
        WaitingPlayers,
        Starting,
        Timer,
        InGame,
        EndLevel,
        End
    }

    public void Pause()
    {
        pausePanel.SetActive(true);
    }

    public void ClosePause()
    {
        pausePanel.SetActive(false);
    }

    /// <summary>
    /// Seconds spent in WaitingPlayers or Starting, checked against 30 in Update.
    /// </summary>
    private float disconectTimer;
}
