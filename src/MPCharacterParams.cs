using UnityEngine;

/// <summary>
/// A networked fighter's health. Only the master calls Damage; the outcome reaches every client by
/// RPC, and a kill raises the killer's score.
/// </summary>
public class MPCharacterParams : Photon.MonoBehaviour
{
	public bool isDeath;
	public int health = 100;
	[SerializeField] private int maxHealth = 100;
	// Ground layers MPHeadForcer looks for under the head.
	public LayerMask worldLayers;

	// Owner id the kill zones pass: no player gets the kill.
	public const int noPlayer = 228;

	public void Reset()
	{
		health = maxHealth;
		isDeath = false;
		MPNickname nickname = GetComponent<MPNickname>();
		if (nickname != null)
		{
			nickname.Reset();
		}
	}

	public void Damage(int damage, int idOwner)
	{
		if (isDeath)
		{
			return;
		}
		photonView.RPC("RPCSetHealth", PhotonTargets.All, health - damage, idOwner);
	}

	[PunRPC]
	public void RPCSetHealth(int newHealth, int idOwner)
	{
		if (isDeath)
		{
			return;
		}
		health = newHealth;
		if (health > 0)
		{
			return;
		}
		health = 0;
		isDeath = true;

		MPNickname nickname = GetComponent<MPNickname>();
		if (nickname != null)
		{
			nickname.Dead();
		}

		if (idOwner == noPlayer)
		{
			return;
		}
		// The master keeps the scores; the killer's own client counts the kill for achievements.
		if (PhotonNetwork.isMasterClient)
		{
			foreach (PhotonPlayer killer in PhotonNetwork.playerList)
			{
				if (killer.ID == idOwner)
				{
					killer.AddScore(1);
				}
			}
		}
		if (PhotonNetwork.player.ID == idOwner)
		{
			PlayerPrefs.SetInt("Kills", PlayerPrefs.GetInt("Kills") + 1);
		}
	}
}
