/*
 * Drives a panel-based menu scene: on Start it fills the nickname field and the coin and round
 * counters from PlayerPrefs, then swaps panels through a coroutine that plays Hide on the current
 * panel and Show on the next. A flag blocks further swaps until the one-second transition ends.
 * The wardrobe panel is handled separately with FadeGroup fades. LoadArena shows the loading
 * overlay before switching to the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class MainMenu : MonoBehaviour {

    public enum MainMenuPanels { Main, Arena, Settings, Exit, Levels }

    public MainMenuPanels currentPanel;
    /// <summary>
    /// The panel currently shown; it starts as mainPanel and is replaced only after a transition
    /// finishes.
    /// </summary>
    private GameObject currentActivedPanel;

    [Header ("Panels:")]
    [SerializeField]
    private GameObject mainPanel;
    [SerializeField]
    private GameObject exitPanel;
    [SerializeField]
    private GameObject levelsPanel;
    [SerializeField]
    private GameObject settingsPanel;
    [SerializeField]
    private GameObject garderobePanel;

    [SerializeField]
    private InputField inputField;
    [SerializeField]
    private Text coins;
    [SerializeField]
    private Text rounds;

    FadeGroup mainMenuFade;
    FadeGroup garderobeFade;

    /// <summary>
    /// Cleared for the whole of IChangePanel, so requests that arrive meanwhile are dropped rather
    /// than queued.
    /// </summary>
    private bool allowChangePanel = true;

    void Start () {
        currentActivedPanel = mainPanel;
        // Set to 1 because the WaitForSeconds waits in this class use scaled time and would never
        // finish at a time scale of 0.
        Time.timeScale = 1;
        inputField.text = PlayerPrefs.GetString("Nickname");

        // GetInt returns 0 for a missing key, so a new player sees "0" coins and "0" rounds.
        coins.text = PlayerPrefs.GetInt("Money") + "";
        rounds.text = PlayerPrefs.GetInt("Rounds") + "";

        mainMenuFade = mainPanel.GetComponent<FadeGroup>();
        garderobeFade = garderobePanel.GetComponent<FadeGroup>();
    }

    public void ChangePanel (MainMenuPanels panel) {
        if (allowChangePanel) {
            StartCoroutine (IChangePanel(panel));
        }
    }

    IEnumerator IChangePanel (MainMenuPanels panel) {
        allowChangePanel = false;

        // Both animations start in the same frame, so the outgoing and incoming panels animate
        // together.
        currentActivedPanel.GetComponent<Animator>().Play ("Hide");
        GameObject nextPanel = GetPanel (panel);
        nextPanel.SetActive (true);
        nextPanel.GetComponent<Animator>().Play ("Show");

        yield return new WaitForSeconds (1f);

        // The old panel stays active through the one-second wait so its Hide animation can play,
        // and is disabled only then.
        currentActivedPanel.SetActive (false);
        currentActivedPanel = nextPanel;

        allowChangePanel = true;
    }

    /// <summary>
    /// Arena has no case, so it falls to the default and returns mainPanel.
    /// </summary>
    private GameObject GetPanel (MainMenuPanels panel) {
        switch (panel) {
            case MainMenuPanels.Main:
                return mainPanel;
            case MainMenuPanels.Exit:
                return exitPanel;
            case MainMenuPanels.Settings:
                return settingsPanel;
            case MainMenuPanels.Levels:
                return levelsPanel;
            default:
                return mainPanel;
        }
    }

    public void OpenSettings () {
        ChangePanel (MainMenuPanels.Settings);
    }

    /// <summary>
    /// The wardrobe panel is activated before it fades in, and CloseGarderobe only fades it,
    /// leaving it active.
    /// </summary>
    public void OpenGarderobe () {
        garderobePanel.SetActive (true);
        mainMenuFade.Fade(0.02f);
        garderobeFade.UnFade(0.02f);
    }

    public void CloseGarderobe () {
        mainMenuFade.UnFade(0.02f);
        garderobeFade.Fade (0.02f);
    }

    public void OpenMainMenu () {
        ChangePanel (MainMenuPanels.Main);
    }

    public void OpenExit () {
        ChangePanel (MainMenuPanels.Exit);
    }

    public void ConfirmExit () {
        Application.Quit ();
    }

    public void LoadArena () {
        StartCoroutine (ILoadArena());
    }

    /// <summary>
    /// The 1.2 s wait gives the loading overlay time to appear before the scene changes.
    /// </summary>
    public IEnumerator ILoadArena () {
        Loading.instance.Show();
        yield return new WaitForSeconds (1.2f);
        SceneManager.LoadScene ("GameLevel");
    }

    public void SaveNickName (string nick) {
        PlayerPrefs.SetString("Nickname", inputField.text);
    }
}
