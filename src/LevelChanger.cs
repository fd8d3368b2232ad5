using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Single play's level switcher: brings in the next arena of the list (or the main-menu one), hides
/// the old one and holds the fighters at the new spawn points.
/// </summary>
public class LevelChanger : MonoBehaviour
{
	public static LevelChanger instance;

	[SerializeField] private LevelInfo mainMenuLevel;
	public LevelInfo currentLevel;
	[SerializeField] private SpriteRenderer backgroundSprite;
	public List<LevelInfo> levels = new List<LevelInfo>();

	private int idLevel = -1;

	void Awake()
	{
		instance = this;
	}

	public void ChangeLevel()
	{
		// Wraps around: with 3 levels, the one after index 2 is 0.
		idLevel++;
		if (idLevel >= levels.Count)
		{
			idLevel = 0;
		}
		ChangeLevel(levels[idLevel]);
	}

	public void MainMenu()
	{
		ChangeLevel(mainMenuLevel);
	}

	private void ChangeLevel(LevelInfo prefab)
	{
		LevelInfo level = Instantiate(prefab.gameObject).GetComponent<LevelInfo>();
		level.gameObject.SetActive(false);

		// Every fighter is frozen and eased to its spawn point until the round releases it.
		List<GameObject> fighters = GameController.instance.characters;
		for (int i = 0; i < fighters.Count; i++)
		{
			PhysicsController phys = fighters[i].GetComponent<PhysicsController>();
			phys.autoJump = false;
			phys.DisablePhysics();
			if (level.spawnPoints.Length > 0)
			{
				phys.Move(level.spawnPoints[i % level.spawnPoints.Length].position);
			}
			fighters[i].GetComponent<CharacterParts>().Reset();
		}

		// The new level is current at once, so a weapon dropped meanwhile goes with it.
		LevelInfo oldLevel = currentLevel;
		currentLevel = level;
		StartCoroutine(IChangeLevel(oldLevel, level));
		if (backgroundSprite != null)
		{
			StartCoroutine(IChangeBackground(level));
		}
	}

	IEnumerator IChangeLevel(LevelInfo oldLevel, LevelInfo level)
	{
		yield return null;
		level.gameObject.SetActive(true);
		level.anim.Play("ShowLevel");
		if (oldLevel == null)
		{
			yield break;
		}
		oldLevel.anim.Play("HideLevel");
		// The hide animation plays for a second before the old level goes.
		yield return new WaitForSeconds(1f);
		Destroy(oldLevel.gameObject);
	}

	IEnumerator IChangeBackground(LevelInfo level)
	{
		Color color = Color.white;
		for (float i = 1f; i > 0f; i -= 0.03f)
		{
			color.a = i;
			backgroundSprite.color = color;
			yield return new WaitForFixedUpdate();
		}
		color.a = 0f;
		backgroundSprite.color = color;
		backgroundSprite.sprite = level.backgroundSprite;
		for (float i = 0f; i < 1f; i += 0.03f)
		{
			color.a = i;
			backgroundSprite.color = color;
			yield return new WaitForFixedUpdate();
		}
		color.a = 1f;
		backgroundSprite.color = color;
	}
}
