using UnityEngine;

/// <summary>
/// A single-play fighter's health; at none it dies and its body is left to the ragdoll.
/// </summary>
public class CharacterParams : MonoBehaviour
{
	public bool isDeath;
	public int health = 100;
	[SerializeField] private int maxHealth = 100;

	public void Reset()
	{
		health = maxHealth;
		isDeath = false;
		Nickname nickname = GetComponent<Nickname>();
		if (nickname != null)
		{
			nickname.Reset();
		}
	}

	public void Damage(int damage, Nickname owner)
	{
		// A dead fighter takes no more damage and gives no second kill.
		if (isDeath)
		{
			return;
		}
		health -= damage;
		if (health > 0)
		{
			return;
		}
		health = 0;
		isDeath = true;

		Nickname nickname = GetComponent<Nickname>();
		if (nickname != null)
		{
			nickname.Dead();
		}

		// Only the player's own fighter counts kills; killing oneself is no kill.
		GameObject player = GameController.instance.player;
		if (owner != null && player != null && owner.gameObject == player && player != gameObject)
		{
			PlayerPrefs.SetInt("Kills", PlayerPrefs.GetInt("Kills") + 1);
		}
	}
}
