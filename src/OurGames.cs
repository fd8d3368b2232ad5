/*
 * Activates either a Russian or a default "our games" object, depending on the system language
 * reported by SmartLocalization, and opens a store developer page on request.
 */
using UnityEngine;
using SmartLocalization;

public class OurGames : MonoBehaviour {

    public GameObject ourGames;
    public GameObject ourGamesRus;

    void Awake()
    {
        switch (LanguageManager.Instance.GetSystemLanguageEnglishName())
        {
            // English and every other language activate ourGames; only Russian gets the alternate
            // object.
            case "Russian":
                ourGamesRus.SetActive(true);
                break;
            case "English":
                ourGames.SetActive(true);
                break;
            default:
                ourGames.SetActive(true);
                break;
        }
    }

	public void OpenUrl () {
		Application.OpenURL("https://play.google.com/store/apps/developer?id=LanbeRia");
	}
}
