/*
 * Builds the end-of-round leaderboard from the Photon player list when the object wakes and
 * highlights the top scorer. It also pays the local player 5 money per kill into the saved "Money"
 * value. MultMoney lets the player watch a reward ad to double that payout, and MainMenu leaves
 * for the main menu scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using garlavio.ad;

using System.Collections;

public class MPLeaderboard : MonoBehaviour
{
    [SerializeField] public GameObject leaderBoard;
    [SerializeField] public GameObject leaderBoardText;
    [SerializeField] public GameObject multMoney;
    [SerializeField] public Text money;

    private void Awake()
    {
        UpdateLeaderboard();
    }

    [PunRPC]
    public void UpdateLeaderboard()
    {
        for (int i = 0; i < leaderBoard.transform.childCount; i++)
        {
            Destroy(leaderBoard.transform.GetChild(i).gameObject);
        }

        PhotonPlayer[] players = PhotonNetwork.playerList;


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
            playerObject.transform.SetParent(leaderBoard.transform);
            playerObject.transform.localScale = Vector3.one;

            playerObject.GetComponent<Text>().text = players[i].NickName + "                     | " + players[i].GetScore() + " Kill";
            if (ind == i && max != 0)
            {
                playerObject.GetComponent<Text>().color = Color.yellow;
            }
        }

        leaderBoard.GetComponent<GridLayoutGroup>().SetLayoutHorizontal();

        // The payout is added each time this runs; e.g. 3 kills credit 15.
        int count = PhotonNetwork.player.GetScore() * 5;
        money.text = count + "";
        PlayerPrefs.SetInt("Money", PlayerPrefs.GetInt("Money") + count);
    }

    public void MultMoney()
    {
        // On a completed ad, the earlier payout is taken back and twice it is added, a net gain of
        // one more payout: for 3 kills, minus 15 then plus 30. The button is hidden afterwards.
        AdsMaster.ShowReward(success => {
            if (success)
            {
                var count = PhotonNetwork.player.GetScore() * 5;
                PlayerPrefs.SetInt("Money", PlayerPrefs.GetInt("Money") - count);
                money.text = count*2 + "";
                PlayerPrefs.SetInt("Money", PlayerPrefs.GetInt("Money") + count*2);
                multMoney.gameObject.SetActive(false);
            }
        });
    }

    public void MainMenu()
    {
        StartCoroutine(IMainMenu());
    }

    private IEnumerator IMainMenu()
    {
        Loading.instance.Show();
        yield return new WaitForSeconds(1);
        // The scene is loaded before disconnecting, the same order as MPGame's exit path.
        SceneManager.LoadScene("MainMenu_2");
        PhotonNetwork.Disconnect();
    }
}
