using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Single play's twin of MPPhysicsController: switches a fighter between live ragdoll physics and a
/// frozen body eased toward a point; with autoJump the fighter hops by itself (the menu's idle one).
/// </summary>
public class PhysicsController : MonoBehaviour
{
	public bool autoJump;
	[SerializeField] private float autoJumpDelay = 2f;
	private List<Rigidbody2D> rbs;
	private List<Collider2D> cols;
	private Vector3 movePosition = Vector3.zero;
	private bool physicsState = true;
	private float jumpTimer;

	// Gathered on first need: GameController freezes the bots from its own Awake, maybe before theirs.
	private void GetBodies()
	{
		if (rbs == null)
		{
			rbs = new List<Rigidbody2D>(GetComponentsInChildren<Rigidbody2D>());
			cols = new List<Collider2D>(GetComponentsInChildren<Collider2D>());
		}
	}

	public void DisablePhysics()
	{
		GetBodies();
		CharacterController controller = GetComponent<CharacterController>();
		if (controller != null)
		{
			controller.enabled = false;
		}
		physicsState = false;
		foreach (var item in rbs)
		{
			item.simulated = false;
			item.velocity = Vector2.zero;
		}
		foreach (var item in cols)
		{
			item.enabled = false;
		}
	}

	public void EnablePhysics()
	{
		GetBodies();
		CharacterController controller = GetComponent<CharacterController>();
		if (controller != null)
		{
			controller.enabled = true;
		}
		physicsState = true;
		foreach (var item in rbs)
		{
			item.simulated = true;
		}
		foreach (var item in cols)
		{
			item.enabled = true;
		}
	}

	public void Move(Vector3 movePos)
	{
		movePosition = movePos;
	}

	public void Update()
	{
		if (!physicsState)
		{
			// Eases toward the point rather than snapping to it.
			transform.position = Vector3.Lerp(transform.position, movePosition, Time.deltaTime * 5);
		}
		else if (autoJump)
		{
			jumpTimer += Time.deltaTime;
			if (jumpTimer >= autoJumpDelay)
			{
				jumpTimer = 0f;
				GetComponent<CharacterController>().Jump();
			}
		}
	}
}
