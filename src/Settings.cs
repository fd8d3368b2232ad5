/*
 * Runs a tab-style settings screen in which each of four buttons shows its own panel and stays
 * gray while selected. ChangePanel hides the previous panel and restores the saved normal and
 * highlighted colors of the previous button. It then saves the new button's colors before graying
 * it. Awake opens the Game tab first and wires the button listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour {

	public enum SettingsPanel {
		Game,
		Controll,
		Graphics,
		Sound
	};

	private SettingsPanel currentPanel;

	[Header ("Buttons:")]
	[SerializeField]
	private Button gameButton;
	[SerializeField]
	private GameObject gamePanel;
	[SerializeField]
	private Button controllButton;
	[SerializeField]
	private GameObject controllPanel;
	[SerializeField]
	private Button graphicsButton;
	[SerializeField]
	private GameObject graphicsPanel;
	[SerializeField]
	private Button soundButton;
	[SerializeField]
	private GameObject soundPanel;

	private GameObject activedPanel;
	private Button activedButton;
	/// <summary>
	/// The colors activedButton had before it was grayed, written back when another tab is chosen.
	/// </summary>
	private Color normalColor;
	private Color highlightedColor;

	void Awake () {
		ChangePanel (SettingsPanel.Game);

		gameButton.onClick.AddListener(delegate { ChangePanel(SettingsPanel.Game); });
		graphicsButton.onClick.AddListener(delegate { ChangePanel(SettingsPanel.Graphics); });
		controllButton.onClick.AddListener(delegate { ChangePanel(SettingsPanel.Controll); });
		soundButton.onClick.AddListener(delegate { ChangePanel(SettingsPanel.Sound); });

	}

	public void ChangePanel (SettingsPanel panel) {

		// Both are null on the first call from Awake, so nothing is hidden or restored then.
		if (activedPanel != null) {
			activedPanel.SetActive(false);
		}

		if (activedButton != null) {
			ColorBlock col = activedButton.colors;
			col.normalColor = normalColor;
			col.highlightedColor = highlightedColor;
			activedButton.colors = col;
		}

		switch (panel) {
			case SettingsPanel.Game:
			{
				activedPanel = gamePanel;
				activedButton = gameButton;
			} break;
			case SettingsPanel.Controll:
			{
				activedPanel = controllPanel;
				activedButton = controllButton;
			} break;
			case SettingsPanel.Graphics:
			{
				activedPanel = graphicsPanel;
				activedButton = graphicsButton;
			} break;
			case SettingsPanel.Sound:
			{
				activedPanel = soundPanel;
				activedButton = soundButton;
			} break;
			default:
			{
				activedPanel = gamePanel;
				activedButton = gameButton;
			} break;
		}

        // Colors are saved only after the previous button was restored, so choosing the current
        // tab again saves its original colors, not gray.
        ColorBlock c = activedButton.colors;
        normalColor = c.normalColor;
        highlightedColor = c.highlightedColor;
        c.normalColor = Color.gray;
        c.highlightedColor = Color.gray;

        activedButton.colors = c;
		activedPanel.SetActive(true);
	}

	public void OffButtons() {
	}
}
