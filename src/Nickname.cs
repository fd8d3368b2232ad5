using UnityEngine;

/// <summary>
/// A single-play fighter's name: the player's own takes the saved nickname, a bot's is set on it;
/// shown on an optional TextMesh above the head.
/// </summary>
public class Nickname : MonoBehaviour
{
	public string nickName;
	[SerializeField] private bool isPlayer;
	[SerializeField] private TextMesh textMesh;
	private CharacterParts charParts;

	void Start()
	{
		charParts = GetComponent<CharacterParts>();
		// Start, not Awake: GameController sets its player only once Instantiate has returned.
		if (isPlayer || (GameController.instance != null && GameController.instance.player == gameObject))
		{
			nickName = PlayerPrefs.GetString("Nickname");
		}
		Reset();
	}

	void Update()
	{
		if (textMesh != null && charParts != null)
		{
			textMesh.transform.position = charParts.head.transform.position + Vector3.up * 3;
		}
	}

	public void Dead()
	{
		if (textMesh != null)
		{
			textMesh.text = "dead";
		}
	}

	public void Reset()
	{
		if (textMesh != null)
		{
			textMesh.text = nickName;
		}
	}
}
