/*
 * Plays a countdown of numbers followed by GO, showing and hiding each with Animator states; Play
 * is ignored while a countdown runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Timer : MonoBehaviour {

	enum TimerState { Idle, Show };
	TimerState currentState;

	[SerializeField]
	private Text timerText;
	[SerializeField]
	private Animator timerAnimator;

	[SerializeField]
	private Color numberColor;
	[SerializeField]
	private Color goColor;

	public void Play(int secconds, float speed = 0.15f) {
		if (currentState == TimerState.Idle) {
			StartCoroutine(IPlay(secconds, speed));
		}
	}

	/// <summary>
	/// The waits are realtime, so the countdown runs even at a time scale of 0. Play(3) at the
	/// default 0.15 shows 3, 2, 1 and GO for 0.3 s each, 1.2 s in all.
	/// </summary>
	IEnumerator IPlay (int secconds, float speed) {
		currentState = TimerState.Show;
		timerText.color = numberColor;

		for (int i = secconds; i > 0; i--) {
			timerText.text = string.Empty + i;

			timerAnimator.Play("Show");
			yield return new WaitForSecondsRealtime(speed);

			timerAnimator.Play("Hide");
			yield return new WaitForSecondsRealtime(speed);
		}

		timerText.text = "GO";
		timerText.color = goColor;
		
		timerAnimator.Play("Show");
		yield return new WaitForSecondsRealtime(speed);

		timerAnimator.Play("Hide");
		yield return new WaitForSecondsRealtime(speed);

		currentState = TimerState.Idle;
	}
}
