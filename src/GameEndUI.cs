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
	private bool shown;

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
		shown = true;
	}

	// The panel goes once the next round starts or the menu comes back.
	void Update()
	{
		var state = GameController.instance.currentState;
		if (shown && (state == GameController.GameState.LevelChanging || state == GameController.GameState.Starting))
		{
			shown = false;
			panel.Fade(0.1f);
		}
	}
}
