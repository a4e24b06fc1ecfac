// Stand-in for the ads, web view and rate popup plug-ins: each records what it was asked to show.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum GADBannerSize { BANNER }
public enum GADTypeAds { banner_start, banner_game }

public class UniWebView : MonoBehaviour {
	public bool visible;
	public void Show() { visible = true; }
	public void Hide() { visible = false; }
}

public class UnityAds : MonoBehaviour {
	public string gameIdForAndroid, gameIdForIOS;
}

public class UnityAdsTest : MonoBehaviour {
	public string adsAndroid, adsIos;

	public void ShowAds(GameObject caller) {
		StartCoroutine(Play(caller));
	}

	// A video plays 1 s (scaled time); then the caller gets VideoAdsCallBack(adsAndroid).
	IEnumerator Play(GameObject caller) {
		yield return new WaitForSeconds(1f);
		if (caller != null) caller.SendMessage("VideoAdsCallBack", adsAndroid);
	}
}

public class BannerBehave : MonoBehaviour {
	// e.g. "ShowBanner:LowerCenter:BANNER", "HideBanner", "HideBanner:banner_start", "ShowInterstitial"
	public List<string> calls = new List<string>();

	public void ShowBanner(TextAnchor anchor, GADBannerSize size) { calls.Add("ShowBanner:" + anchor + ":" + size); }
	public void HideBanner() { calls.Add("HideBanner"); }
	public void HideBanner(GADTypeAds type) { calls.Add("HideBanner:" + type); }
	public void ShowInterstitial() { calls.Add("ShowInterstitial"); }
}

public class MobileNativeRateUs {
	public string title, message, yes, later, no, appleId, androidAppUrl;
	public bool started;

	public MobileNativeRateUs(string title, string message, string yes, string later, string no) {
		this.title = title; this.message = message; this.yes = yes; this.later = later; this.no = no;
	}
	public void SetAppleId(string id) { appleId = id; }
	public void SetAndroidAppUrl(string url) { androidAppUrl = url; }
	/// <summary>
	/// Start only sets started here, while the plug-in's Start opens the native rate dialog; this
	/// stub shows nothing and sends back no answer.
	/// </summary>
	public void Start() { started = true; }
}
