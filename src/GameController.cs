/*
 * Drives the round loop of a four-character match. Awake connects to Photon with a random user id
 * and parks the first three characters out of play; ReSpawnPlayer swaps in the selected skin as
 * the fourth. StartGame runs a countdown and brings all four into play. Update counts down 30
 * seconds and watches for deaths. EndLevel records rounds and the ad counter in PlayerPrefs, slows
 * time to a stop and shows the end panel. The characters and charParams lists share indexes 0 to
 * 3, and most of the class assumes both hold at least four entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using garlavio.ad;
using Firebase.Database;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
	public GameObject player;
	public static GameController instance;

	[SerializeField] private LevelChanger levelChanger;
	[SerializeField] private Timer timer;
	[SerializeField] private FadeGroup GameUI;
	[SerializeField] private GameObject pauseButton;
    [SerializeField] private Text gameTimer, roundsText, moneyText;
    [SerializeField] private GameObject pausePanel;
    public GameEndUI gameEndUI;

    public Stick androidJoystick, androidJoystickAim;

	public List<GameObject> skins = new List<GameObject>();
    public List<GameObject> characters = new List<GameObject>();
	public List<CharacterParams> charParams = new List<CharacterParams>();
    
    private int playedLevels;

	public GameState currentState = GameState.Starting;

	[HideInInspector] public float gameTime;
	[HideInInspector] public CharacterParams lastAlived;
	[HideInInspector] public string winName;

	public enum GameState
	{
		Paused,			// в паузе
		InGame,			// в игре
        EndLevel,
		LevelChanging, 	// перезагрузка уровня
		Starting,		// начало игры (главное меню)
        Ended
    }

    public void Awake()
    {
        instance = this;

        PhotonNetwork.AuthValues = new AuthenticationValues();
        // Two random numbers below 10000000 are joined as text, e.g. 42 and 7 give 427, so the id
        // has no fixed length.
        PhotonNetwork.AuthValues.UserId = UnityEngine.Random.Range(0, 10000000).ToString() + UnityEngine.Random.Range(0, 10000000).ToString();
        PhotonNetwork.autoJoinLobby = false;
        PhotonNetwork.automaticallySyncScene = false;
        PhotonNetwork.ConnectUsingSettings("0.2");

        AdsMaster.HideBanner();
    
        DisableCharacters();
    }

    public void DisableCharacters()
    {
        // Only the first three characters are handled here; the player added later by
        // ReSpawnPlayer becomes the fourth.
        for (int i = 0; i < 3; i++)
        {
            var phys = characters[i].GetComponent<PhysicsController>();
            phys.DisablePhysics();
            phys.Move(Vector3.up * 30f);
        }
    }

    public void ReSpawnPlayer()
    {
        NewMainMenu.instance.OpenMainMenu();

        // A count above three means a player was spawned before, so that one is removed and
        // destroyed before the new one is added as the fourth entry.
        if(characters.Count > 3)
        {
            characters.Remove(player);
            Destroy(player);
        }

        // The Skin preference indexes skins; with no saved value GetInt returns 0, which selects
        // the first skin.
        player = Instantiate(skins[PlayerPrefs.GetInt("Skin")]);
        player.transform.position = new Vector3(0f, 10f, 0f);
        player.GetComponent<PhysicsController>().EnablePhysics();

        characters.Add(player);
        try
        {
            charParams.Clear();
            // charParams is rebuilt from the first four characters so that its indexes match
            // characters.
            for(int i = 0; i < 4; i++)
            {
                var charParam = characters[i].GetComponent<CharacterParams>();
                charParams.Add(charParam);
            }
        }
        catch(Exception)
        {}
        for (int i = 0; i < 4; i++)
        {
            var phys = characters[i].GetComponent<PhysicsController>();
            phys.DisablePhysics();
            phys.Move(Vector3.up * 30f);
        }

        MainMenu();
    }

    public void StopGame()
    {
        AdsMaster.HideBanner();
        currentState = GameState.Starting;
        Time.timeScale = 1.0f;
        pausePanel.SetActive(false);
        GameUI.Fade(0.02f);
        pauseButton.SetActive(false);

        for (int i = 0; i < 4; i++)
        {
            var c = charParams[i];
            c.Reset();
        }
    }

    public void MainMenu()
    {
        // Unlike the other characters, the player keeps physics on in the menu and is dropped from
        // 30 units up.
        player.transform.position = new Vector3(0f, 30f, 0f);
        player.GetComponent<CharacterParts>().StopReset();
        player.GetComponent<PhysicsController>().EnablePhysics();
        player.GetComponent<PhysicsController>().autoJump = true;
        UpdateStats();
    }

    public void UpdateStats()
    {
        roundsText.text = PlayerPrefs.GetInt("Rounds") + "";
        moneyText.text = PlayerPrefs.GetInt("Money") + "";
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.O))
        {
            ReSpawnPlayer();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (currentState == GameState.InGame)
            {
                Pause();
                return;
            }
            else if (currentState == GameState.Paused)
            {
                UnPause();
                return;
            }
        }

        if (currentState == GameState.InGame)
        {
            gameTime += Time.deltaTime;
            // The label shows time left as minutes and seconds: gameTime 7.4 gives (int)22.6 = 22,
            // shown as 0:22.
            gameTimer.text = string.Format("{0}:{1:00}", (int)(30f - gameTime) / 60, (int)(30f - gameTime) % 60);

            if (gameTime >= 30f)
            {
                EndLevel();
            }
        	
        	// lastAlived ends as the highest-indexed living character, so with exactly one alive
        	// it is that survivor, whom IEndLevel names when the player has died.
        	int deaths = 0;
            for(int i = 0; i < 4; i++)
            {
            	var c = charParams[i];
            	if(c.isDeath)
            	{
            		deaths++;
            	}
            	else
            	{
            		lastAlived = c;
            	}
            }

            if(deaths >= 3)
            {
            	EndLevel();
            }
        }
        else
        {
            gameTimer.text = "";
        }
    }

	public void StartGame()
	{
		// Starting is only accepted from the menu or an ended round, so presses while a level
		// changes or plays do nothing.
		if(currentState == GameState.EndLevel || 
            currentState == GameState.Starting) 
        {
            StartCoroutine(IStartGame());
        }
	}

	public void StartMultiplayer()
    {
        if(currentState == GameState.EndLevel || 
            currentState == GameState.Starting) 
        {
            StartCoroutine(IStartMultiplayer());
        }
    }

	IEnumerator IStartGame()
	{
        AdsMaster.ShowBanner();
		gameTime = 0f;
		currentState = GameState.LevelChanging;
		levelChanger.ChangeLevel();

		for (int i = 0; i < 4; i++)
        {
            var c = charParams[i];
            c.Reset();
        }

		yield return new WaitForSeconds(1.0f);
		timer.Play(3, 0.15f);
		// The state becomes InGame after the first wait, so the 30 s clock starts running while
		// the characters stay inactive for one more second.
		currentState = GameState.InGame;
		yield return new WaitForSeconds(1.0f);
		GameUI.gameObject.SetActive(true);
		pauseButton.SetActive(true);
        gameTimer.gameObject.SetActive(true);
		GameUI.UnFade(0.1f);

		for (int i = 0; i < 4; i++)
        {
            characters[i].gameObject.SetActive(true);
            var phys = characters[i].GetComponent<PhysicsController>();
            phys.EnablePhysics();
			characters[i].GetComponent<CharacterParts>().StopReset();
        }
    }

    IEnumerator IStartMultiplayer()
    {
        yield return new WaitForSeconds(1.0f);
        SceneManager.LoadScene("MPMenu");
    }

    public void EndLevel()
    {
        // Stopping all coroutines first ends a start sequence that is still running, so it cannot
        // re-enable characters after the round has ended.
        StopAllCoroutines();
        StartCoroutine(IEndLevel());
    }

    IEnumerator IEndLevel()
    {
        var playerParams = player.GetComponent<CharacterParams>();
        if (playerParams.isDeath)
        {
            winName = lastAlived.GetComponent<Nickname>().nickName;
        }
        else
        {
            winName = player.GetComponent<Nickname>().nickName;
        }

        // Rounds is incremented before the checks, so each threshold is reported on the round it
        // is reached and on every later round.
        PlayerPrefs.SetInt("Rounds", PlayerPrefs.GetInt("Rounds") + 1);
        var rounds = PlayerPrefs.GetInt("Rounds");   
        if(rounds >= 10)
        {
            Social.ReportProgress("ACHIEVEMENT_ROUNDS_10_ID", 100.0, ((bool success) => {
            }));
        }
        if(rounds >= 50)
        {
            Social.ReportProgress("ACHIEVEMENT_ROUNDS_50_ID", 100.0, ((bool success) => {
            }));
            Social.ReportProgress("ACHIEVEMENT_ROUNDS_50_EXTRA_ID", 100.0, ((bool success) => {
            }));
        }
        if(rounds >= 100)
        {
            Social.ReportProgress("ACHIEVEMENT_ROUNDS_100_ID", 100.0, ((bool success) => {
            }));
        }

        // AD alternates: a stored 0 becomes 1 with no ad, and a stored 1 shows an interstitial and
        // resets to 0, so an ad follows every second round.
        var ad = PlayerPrefs.GetInt("AD");
        if(ad >= 1)
        {
            PlayerPrefs.SetInt("AD", 0);
            AdsMaster.ShowInterstitial();
        }
        else
        {
            ad++;
            PlayerPrefs.SetInt("AD", ad);
        }

		currentState = GameState.EndLevel;
		GameUI.Fade(0.1f);
		WinText.instance.Show();

		// About fifty frames step the time scale down by 0.02 from 1. WaitForSecondsRealtime then
		// waits in real time, which a scaled wait could not do once timeScale reaches 0.
		for (float i = 1f; i > 0f; i -= 0.02f)
        {
            Time.timeScale = i;
            yield return null;
        }

		yield return new WaitForSecondsRealtime(1f);

		for (int i = 0; i < 4; i++)
        {
            var phys = characters[i].GetComponent<PhysicsController>();
            phys.DisablePhysics();
        }
        
		// Time stays frozen while the end panel opens and is restored to 1 when the coroutine
		// finishes.
		Time.timeScale = 0f;
		yield return new WaitForSecondsRealtime(0.3f);
        gameEndUI.gameObject.SetActive(true);
		gameEndUI.ShowPanel();

        var kills = PlayerPrefs.GetInt("Kills");
        if(kills >= 10)
        {
            Social.ReportProgress("ACHIEVEMENT_KILLS_10_ID", 100.0, ((bool success) => {
            }));
        }
        if(kills >= 50)
        {
            Social.ReportProgress("ACHIEVEMENT_KILLS_50_ID", 100.0, ((bool success) => {
            }));
        }
        if(kills >= 100)
        {
            Social.ReportProgress("ACHIEVEMENT_KILLS_100_ID", 100.0, ((bool success) => {
            }));
        }

        // The stored Kills total, not this round's count, is reported to the leaderboard.
        Social.ReportScore(PlayerPrefs.GetInt("Kills"), "LEADERBOARD_KILLS_ID", (bool success) => {});

        Social.ReportProgress("ACHIEVEMENT_FIRST_ROUND_ID", 100.0, ((bool success) => {
        }));

        Time.timeScale = 1f;
	}

    /// <summary>
    /// Pause freezes game time through timeScale; Update still runs, which is how Escape can reach
    /// UnPause.
    /// </summary>
    public void Pause()
    {
        currentState = GameState.Paused;
        Time.timeScale = 0f;
        pausePanel.SetActive(true);
    }

    public void UnPause()
    {
        currentState = GameState.InGame;
        Time.timeScale = 1f;
        pausePanel.SetActive(false);
    }
}
