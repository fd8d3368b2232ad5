using System.Collections;
using UnityEngine;

/// <summary>
/// Drives a networked fighter as CharacterController does (the human's by its joystick, a bot's
/// toward its MPCharacterWeapons target); only the owner's copy drives the body.
/// </summary>
public class MPCharacterController : Photon.MonoBehaviour
{
	public Stick joyStick;
	public bool isAI;
	[SerializeField] private float moveForce = 400f;
	[SerializeField] private float jumpForce = 4000f;
	[SerializeField] private float jumpDelay = 1f;
	[SerializeField] private float jumpButtonDelay = 0.1f;

	private CharacterParts charParts;
	private MPCharacterParams charParams;
	private MPCharacterWeapons charWeapons;
	private float jumpTimer;
	private float nextJump = 1f;

	void Awake()
	{
		charParts = GetComponent<CharacterParts>();
		charParams = GetComponent<MPCharacterParams>();
		charWeapons = GetComponent<MPCharacterWeapons>();
	}

	void FixedUpdate()
	{
		if (!photonView.isMine || charParams.isDeath)
		{
			return;
		}
		jumpTimer += Time.fixedDeltaTime;

		if (isAI)
		{
			if (charWeapons.target == null)
			{
				return;
			}
			float dx = charWeapons.target.position.x - charParts.spineUpper.transform.position.x;
			charParts.spineUpper.AddForce(new Vector2(dx > 0f ? moveForce : -moveForce, 0f));
			// Bots jump at random intervals of 1 to 3 seconds.
			if (jumpTimer >= nextJump)
			{
				Jump();
				nextJump = 1f + Random.value * 2f;
			}
		}
		else if (joyStick != null)
		{
			charParts.spineUpper.AddForce(new Vector2(joyStick.direction.x * moveForce, 0f));
			if (joyStick.direction.y > 0.5f && jumpTimer >= jumpDelay)
			{
				Jump();
			}
		}
	}

	public void DelayJump()
	{
		StartCoroutine(IDelayJump());
	}

	IEnumerator IDelayJump()
	{
		yield return new WaitForSeconds(jumpButtonDelay);
		// No jump while frozen at the spawn point or dead.
		if (enabled && !charParams.isDeath)
		{
			Jump();
		}
	}

	private void Jump()
	{
		jumpTimer = 0f;
		charParts.spineUpper.AddForce(Vector2.up * jumpForce);
	}
}
