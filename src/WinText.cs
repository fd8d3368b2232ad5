using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the round's winner for a few seconds: GameController's winName in single play, the last
/// fighter alive in multiplayer.
/// </summary>
public class WinText : MonoBehaviour
{
	public static WinText instance;
	[SerializeField] private Text text;
	[SerializeField] private float showTime = 3f;

	void Awake()
	{
		instance = this;
	}

	public void Show()
	{
		if (MPGame.instance != null)
		{
			text.text = WinnerName(MPGame.instance.lastAlived) + " WIN!";
		}
		else
		{
			text.text = GameController.instance.winName + " WIN!";
		}
		text.gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(IShow());
	}

	private string WinnerName(MPCharacterParams winner)
	{
		// Only the master tracks lastAlived; other clients look for the fighter still alive.
		if (winner == null)
		{
			foreach (GameObject fighter in GameObject.FindGameObjectsWithTag("Player"))
			{
				MPCharacterParams fighterParams = fighter.GetComponent<MPCharacterParams>();
				if (fighterParams != null && !fighterParams.isDeath)
				{
					winner = fighterParams;
				}
			}
			if (winner == null)
			{
				return "";
			}
		}
		return winner.GetComponent<MPNickname>().nickName;
	}

	IEnumerator IShow()
	{
		// Realtime: time is stopped at the round's end.
		yield return new WaitForSecondsRealtime(showTime);
		text.gameObject.SetActive(false);
	}
}
