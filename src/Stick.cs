using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On-screen joystick: the pointer's offset from where it was pressed, scaled by radius and at most
/// 1 long; zero once released.
/// </summary>
public class Stick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	[SerializeField] private float radius = 100f;
	public Vector2 direction;
	private Vector2 startPos;

	public void OnPointerDown(PointerEventData eventData)
	{
		startPos = eventData.position;
		direction = Vector2.zero;
	}

	public void OnDrag(PointerEventData eventData)
	{
		Vector2 offset = eventData.position - startPos;
		if (offset.x * offset.x + offset.y * offset.y > radius * radius)
		{
			direction = offset.normalized;
		}
		else
		{
			direction = offset / radius;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		direction = Vector2.zero;
	}
}
