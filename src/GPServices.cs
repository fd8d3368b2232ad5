/*
 * Activates Google Play Games with a default configuration as the social platform, then signs in
 * the local user and logs completion.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GPServices : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();

		Social.localUser.Authenticate((bool success) => {
			Debug.Log("Auth complete");
		});
	}
}
