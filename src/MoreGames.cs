using UnityEngine;

/// <summary>
/// The menu's "more games" element: slides toward its shown place at speed (0 holds it still).
/// </summary>
public class MoreGames : MonoBehaviour
{
	public static MoreGames instance;
	public float speed;
	[SerializeField] private Vector3 showPosition;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		transform.localPosition = Vector3.Lerp(transform.localPosition, showPosition, Time.deltaTime * speed);
	}
}
