/*
 * Coordinates the 3D main menu. A static instance lets other UI scripts call it. Camera targets
 * for the wardrobe and game-select views are handed to GameCamera, and FadeGroups show or hide the
 * nickname, settings, game and menu UI. On Start a first launch opens the nickname editor and
 * grants 300 coins, while later launches go straight to the menu intro; a one-shot AutoStartSingle
 * flag can then start a single-player game at once.
 */
using UnityEngine;
using System.Collections;

public class NewMainMenu : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so other scripts can reach it from their Start onward.
	/// </summary>
	public static NewMainMenu instance;

	void Awake () {
		instance = this;
	}

	[SerializeField]
	private Vector3 garderobePos;
	[SerializeField]
	private Vector3 selectGamePos;

	[SerializeField]
	private GameObject mainCamera;

	[SerializeField]
	private FadeGroup nickNameEditor;
	[SerializeField]
	private FadeGroup settingsEditor;

	[SerializeField]
	private FadeGroup gameUI;
	[SerializeField]
	private FadeGroup mainMenuUI;

	/// <summary>
	/// Repeats the later-launch branch of Start and also hides the editor;
	/// NicknameEditor.NicknameConfirmed calls it once the player confirms a name.
	/// </summary>
	public void NicknameEditEnd() {
		nickNameEditor.Fade(0.02f);
		GameController.instance.ReSpawnPlayer();
		mainCamera.GetComponent<Animator>().Play("StartFade");
		mainMenuUI.UnFade(0.02f);
		MoreGames.instance.speed = 5f;
	}

	void Start () {
		// A missing key reads as 0, so this branch runs only until FirstStart is written as 1.
		if (PlayerPrefs.GetInt("FirstStart") == 0)
		{
			nickNameEditor.gameObject.SetActive(true);
			PlayerPrefs.SetInt("FirstStart", 1);

            GetCoins.instance.ShowGeted(300, true);
		}
		else
		{
			GameController.instance.ReSpawnPlayer();
			mainCamera.GetComponent<Animator>().Play("StartFade");
			mainMenuUI.UnFade(0.02f);
			MoreGames.instance.speed = 5f;
		}

        if (PlayerPrefs.GetInt("AutoStartSingle") == 1)
        {
            // The flag is cleared before StartGame, so each time it is set it triggers a single
            // automatic start.
            PlayerPrefs.SetInt("AutoStartSingle", 0);
            StartGame();
        }
    }

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// Escape only clears the camera's move flag; it hides none of the editors.
			OpenMainMenu();
		}
	}

	public void OpenNicknameEditor()
	{
		nickNameEditor.gameObject.SetActive(true);
		nickNameEditor.UnFade(0.02f);
	}

	public void OpenSettings() {
		settingsEditor.UnFade(0.05f);
		settingsEditor.GetComponent<SettingsEditor>().inSettings = true;
	}

	public void CloseSettings() {
		settingsEditor.Fade(0.05f);
	}

	public void OpenGarderobe() {
		GameCamera.instance.moveToPos = true;
		GameCamera.instance.movePos = garderobePos;
	}

	public void OpenSelectGame() {
		GameCamera.instance.moveToPos = true;
		GameCamera.instance.movePos = selectGamePos;
	}

	public void OpenMainMenu() {
		// movePos keeps its last value; only the moveToPos flag is cleared.
		GameCamera.instance.moveToPos = false;
	}

	public void StartGame() {
		mainMenuUI.Fade(0.02f);
		GameCamera.instance.moveToPos = false;
		GameCamera.instance.movePos = selectGamePos;

        GameController.instance.StartGame();
	}

	public void StartMultiplayer() {
		gameUI.Fade(0.02f);
		GameController.instance.StartMultiplayer();
	}

	public void StopGame() {
		StartCoroutine(IStopGame());
	}

	/// <summary>
	/// The menu UI returns 3 s after the stop: GameController.MainMenu runs at 1 s and mainMenuUI
	/// fades in 2 s after that, both in scaled time.
	/// </summary>
	IEnumerator IStopGame() {

		LevelChanger.instance.MainMenu();

		GameController.instance.StopGame();
		MoreGames.instance.speed = 5f;

		yield return new WaitForSeconds(1f);

		GameController.instance.MainMenu();

		yield return new WaitForSeconds(2f);

		mainMenuUI.UnFade(0.02f);
	}
}
