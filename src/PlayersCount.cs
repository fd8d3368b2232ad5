/*
 * Refreshes the attached Text with the Photon player count every 2.5 seconds, for as long as the
 * object exists.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayersCount : MonoBehaviour {

    Text label;

    void Awake()
    {
        label = GetComponent<Text>();
        StartCoroutine(GetPlayerList());
    }

    IEnumerator GetPlayerList()
    {
        while (true)
        {
            // The wait comes first, so the label keeps its scene text for the first 2.5 s.
            yield return new WaitForSeconds(2.5f);
            Debug.Log(PhotonNetwork.countOfPlayers);
            label.text = "Players: " + PhotonNetwork.countOfPlayers;
        }
    }
}
