using UnityEngine;

/// <summary>
/// Drives a single-play fighter: the human's by the on-screen joystick, a bot's toward the target
/// its CharacterWeapons chose, with a jump now and then.
/// </summary>
public class CharacterController : MonoBehaviour
{
	public bool isAI;
	[SerializeField] private float moveForce = 400f;
	[SerializeField] private float jumpForce = 4000f;
	[SerializeField] private float jumpDelay = 1f;

	private CharacterParts charParts;
	private CharacterParams charParams;
	private CharacterWeapons charWeapons;
	private float jumpTimer;
	private float nextJump = 1f;

	void Awake()
	{
		charParts = GetComponent<CharacterParts>();
		charParams = GetComponent<CharacterParams>();
		charWeapons = GetComponent<CharacterWeapons>();
	}

	void FixedUpdate()
	{
		if (charParams.isDeath)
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
		else
		{
			Stick joystick = GameController.instance.androidJoystick;
			if (joystick == null)
			{
				return;
			}
			charParts.spineUpper.AddForce(new Vector2(joystick.direction.x * moveForce, 0f));
			if (joystick.direction.y > 0.5f && jumpTimer >= jumpDelay)
			{
				Jump();
			}
		}
	}

	public void Jump()
	{
		jumpTimer = 0f;
		charParts.spineUpper.AddForce(Vector2.up * jumpForce);
	}
}
