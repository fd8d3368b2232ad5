using UnityEngine;

/// <summary>
/// One arena: its spawn points, its show/hide animator and the background that goes with it.
/// </summary>
public class LevelInfo : Photon.MonoBehaviour
{
	public Transform[] spawnPoints;
	public Animator anim;
	public Sprite backgroundSprite;

	public void RequestOwnerShip()
	{
		photonView.RequestOwnership();
	}
}
