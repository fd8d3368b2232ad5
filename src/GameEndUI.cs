using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The single-play round-end panel: the winner's name and the rounds played.
/// </summary>
public class GameEndUI : MonoBehaviour
{
	[SerializeField] private FadeGroup panel;
	[SerializeField] private Text winnerText;
	[SerializeField] private Text roundsText;

	public void ShowPanel()
	{
		if (winnerText != null)
		{
			winnerText.text = GameController.instance.winName;
		}
		if (roundsText != null)
		{
			roundsText.text = PlayerPrefs.GetInt("Rounds") + "";
		}
		panel.UnFade(0.1f);
	}
}
