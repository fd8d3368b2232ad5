/*
 * Shows a promotional banner once. On Start, if the Banner preference is unset, it downloads a
 * text list of banners and picks one at random. It then loads that banner's image, shows it and
 * records that a banner was shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StartBanner : MonoBehaviour {

	[SerializeField]
	private GameObject banner;
	[SerializeField]
	private RawImage bannerImage;

	const string bannersURL = "http://banners.example/baners/Banners.txt";

	public string siteURL = "";

	void Start () {
		int isShowed = PlayerPrefs.GetInt("Banner");
		if (isShowed == 0) {
			StartCoroutine(ILoadBanner());
		}
	}

	IEnumerator ILoadBanner() {
		WWW w = new WWW(bannersURL);
		yield return w;
		if (w.bytes.Length < 3) yield break;
		// The last three bytes are dropped before decoding. Entries are separated by "---"; each
		// holds an image URL on its first line and a site URL on its second.
		string t = System.Text.Encoding.UTF8.GetString(w.bytes, 0, w.bytes.Length - 3);

		string[] banners = t.Split(new string[] {"---"}, System.StringSplitOptions.RemoveEmptyEntries);

		for (int i = 0; i < banners.Length; i++) {
			banners[i] = banners[i].Trim();
		}

		int bannerID = Random.Range(0, banners.Length);
		string bannerURL = banners[bannerID].Split('\n')[0];
		siteURL = banners[bannerID].Split('\n')[1];

		WWW loadImage = new WWW(new System.Uri(bannerURL).ToString());
		yield return loadImage;
		// A missing or very small texture leaves the banner hidden and Banner unset, so the next
		// launch tries again.
		if (loadImage.texture != null && loadImage.texture.width > 10) {
			bannerImage.texture = loadImage.texture;
			banner.SetActive(true);
			PlayerPrefs.SetInt("Banner", 1);
		}
	}

	public void CloseBanner() {
		banner.SetActive(false);
	}

	public void ClickBanner() {
		Application.OpenURL(siteURL);
	}
}
