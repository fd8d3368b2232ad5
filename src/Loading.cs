using UnityEngine;

/// <summary>
/// The loading overlay shown before a scene change.
/// </summary>
public class Loading : MonoBehaviour
{
	public static Loading instance;
	[SerializeField] private FadeGroup loadingPanel;

	void Awake()
	{
		instance = this;
	}

	public void Show()
	{
		loadingPanel.UnFade(0.1f);
	}
}
