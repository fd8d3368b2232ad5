/*
 * Backs the settings panel: it mirrors the Effects preference in a toggle, passes nickname editing
 * and closing to NewMainMenu, and closes on Escape while inSettings is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsEditor : MonoBehaviour {

	[SerializeField]
	private Toggle effectToogle;

	public bool inSettings = false;

	public void EditNickname() {
		NewMainMenu.instance.OpenNicknameEditor();
	}

	void Start() {
		// Effects stores 0 for on, so a missing key shows the toggle on.
		effectToogle.isOn = PlayerPrefs.GetInt("Effects") == 0;
	}

	public void ChangeEffects() {
		if (effectToogle.isOn) {
			PlayerPrefs.SetInt("Effects", 0);
		} else {
			PlayerPrefs.SetInt("Effects", 1);
		}
	}

	public void CloseSettings() {
		NewMainMenu.instance.CloseSettings();
		inSettings = false;
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape) && inSettings) {
			CloseSettings();
		}
	}
}
