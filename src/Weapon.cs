using UnityEngine;

/// <summary>
/// A single-play weapon lying in the level: a living fighter touching its pickup trigger is handed
/// to OnTrigger; the kinds of weapon say what picking up and dropping do.
/// </summary>
public class Weapon : MonoBehaviour
{
	public bool used;
	public bool allowPickUp = true;
	public bool allowShoot;
	public GameObject pickUpTrigger;
	public GameObject owner;
	public Vector3 offset;
	[SerializeField] private LayerMask triggerMask = ~0;

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (pickUpTrigger == null || !pickUpTrigger.activeSelf)
		{
			return;
		}
		if ((triggerMask & (1 << collision.gameObject.layer)) == 0)
		{
			return;
		}
		// Only a living fighter picks a weapon up.
		CharacterParams characterParams = collision.transform.root.GetComponent<CharacterParams>();
		if (characterParams == null || characterParams.isDeath)
		{
			return;
		}
		OnTrigger(collision.transform.root.gameObject);
	}

	public virtual void OnTrigger(GameObject player)
	{
	}

	public virtual void DropWeapon()
	{
	}
}
