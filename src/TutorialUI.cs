/*
 * Fades the attached CanvasGroup out the first time CloseTutorial is called, then deactivates it;
 * later calls do nothing.
 */
using UnityEngine;
using System.Collections;

public class TutorialUI : MonoBehaviour {
	
	CanvasGroup group;

	bool hasClosed = false;

	void Awake() {
		group = GetComponent<CanvasGroup>();
	}

	public void CloseTutorial() {
		if (hasClosed) {
			return;
		}

		hasClosed = true;

		StopAllCoroutines();
		StartCoroutine(IClose());
	}

	IEnumerator IClose() {
		group.alpha = 1f;

		// Alpha drops by 0.1 per frame from 1, taking about eleven frames, and is then set to
		// exactly 0 to absorb rounding.
		for (float i = group.alpha; i >= 0; i -= 0.1f) {
			group.alpha = i;
			yield return null;
		}

		group.alpha = 0;
		group.gameObject.SetActive(false);
	}
}
