using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the coins just got ("+N") for a few seconds, and can add them to the money.
/// </summary>
public class GetCoins : MonoBehaviour
{
	public static GetCoins instance;
	[SerializeField] private FadeGroup panel;
	[SerializeField] private Text countText;
	[SerializeField] private float showTime = 3f;

	void Awake()
	{
		instance = this;
	}

	public void ShowGeted(int count, bool add)
	{
		if (add)
		{
			PlayerPrefs.SetInt("Money", PlayerPrefs.GetInt("Money") + count);
		}
		countText.text = "+" + count;
		StopAllCoroutines();
		StartCoroutine(IShowGeted());
	}

	IEnumerator IShowGeted()
	{
		panel.UnFade(0.05f);
		yield return new WaitForSecondsRealtime(showTime);
		panel.Fade(0.05f);
	}
}
