using UnityEngine;

/// <summary>
/// Gives a fighter the colour of its player or seat id and tints all its sprites with it.
/// </summary>
public class CharacterColor : MonoBehaviour
{
	public Color[] colors;
	public Color characterColor = Color.white;

	public void SetColor(int id)
	{
		if (colors == null || colors.Length == 0)
		{
			return;
		}
		// Ids past the end of the list wrap around it.
		int index = id % colors.Length;
		if (index < 0)
		{
			index += colors.Length;
		}
		characterColor = colors[index];
		foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>())
		{
			sprite.color = characterColor;
		}
	}
}
