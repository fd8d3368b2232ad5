/*
 * Edits the stored nickname: the field loads it on Start, and both handlers save the field back
 * before respawning the player or ending first-launch editing.
 */
using UnityEngine;
using UnityEngine.UI;

public class NicknameEditor : MonoBehaviour {

	[SerializeField]
	private InputField field;

	void Start () {
		field.text = PlayerPrefs.GetString("Nickname");
	}

	public void OnEnded()
	{
		PlayerPrefs.SetString("Nickname", field.text);
		GameController.instance.ReSpawnPlayer();
	}

	public void NicknameConfirmed() {
		PlayerPrefs.SetString("Nickname", field.text);
		NewMainMenu.instance.NicknameEditEnd();
	}
}
