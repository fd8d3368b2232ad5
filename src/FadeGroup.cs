using UnityEngine;
using System.Collections;

/// <summary>
/// Fades a UI group in and out through its CanvasGroup; a faded-out group is deactivated.
/// </summary>
public class FadeGroup : MonoBehaviour
{
	private CanvasGroup group;

	// Looked up on first use: the object may be faded in before it was ever active.
	private CanvasGroup Group
	{
		get
		{
			if (group == null)
			{
				group = GetComponent<CanvasGroup>();
			}
			return group;
		}
	}

	public void UnFade(float step)
	{
		if (!gameObject.activeSelf)
		{
			Group.alpha = 0f;
			gameObject.SetActive(true);
		}
		StopAllCoroutines();
		StartCoroutine(IUnFade(step));
	}

	public void Fade(float step)
	{
		// Already hidden: nothing to fade.
		if (!gameObject.activeSelf)
		{
			return;
		}
		StopAllCoroutines();
		StartCoroutine(IFade(step));
	}

	IEnumerator IUnFade(float step)
	{
		while (Group.alpha < 1f)
		{
			Group.alpha = Group.alpha + step > 1f ? 1f : Group.alpha + step;
			yield return null;
		}
	}

	IEnumerator IFade(float step)
	{
		while (Group.alpha > 0f)
		{
			Group.alpha = Group.alpha - step < 0f ? 0f : Group.alpha - step;
			yield return null;
		}
		gameObject.SetActive(false);
	}
}
