/*
 * Exercises SystemaScript's services against host-side fakes: Facebook requests whose answers show
 * up in EngineHost.Log, the store listing and purchase results reached through the start menu,
 * ads, more games and the rate popup, and SystemGUI's overlay with the loading spinner, confirm
 * popups and scene-load art. Tests boot the system or open the store, act by method calls, clicks
 * or SendMessage, run frames, and then check logged lines, drawn GUI items, saved prefs and the
 * fakes' recorded calls. Probe stands in for game GUI that SystemGUI has to block and for the
 * object that receives popup callbacks.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ServicesTests : GameTest {
	// The test's own GUI: draws a "Go" button after GuiEnabling, and receives the popup's callback.
	class Probe : MonoBehaviour {
		public bool hit;
		public string callback;
		void OnGUI() {
			// GuiEnabling is called before drawing Go on every GUI pass, so while the network is
			// loading the click on Go is not registered.
			GameObject.Find("zSystem").GetComponent<SystemGUI>().GuiEnabling();
			if (GUI.Button(new Rect(), "Go")) hit = true;
		}
		void PopupCallback(string name) {
			callback = name;
			// A "load" answer starts a scene load from inside the callback, which the overlay
			// test's last part relies on.
			if (name == "load") GameObject.Find("zSystem").GetComponent<SystemGUI>().LoadScene("001");
		}
	}

	/// <summary>
	/// Clears the log first, so only what the action logs is joined with "|"; nothing logged gives
	/// an empty string, and a multi-line answer is checked with EndsWith.
	/// </summary>
	static string Said(Action a) { EngineHost.Log.Clear(); a(); return string.Join("|", EngineHost.Log); }

	/// <summary>
	/// A frame follows each click so the clicked button's GUI pass runs before the test reads the
	/// result.
	/// </summary>
	static void Press(string text) { EngineHost.ClickGui(text); EngineHost.Frame(); }

	[Fact]
	public void Facebook_RequestsAnswerTheCaller() {
		Facebook.hostUser = new FacebookUserInfo { id = "7", name = "Ann", username = "ann", email = "ann@fb.test" };
		Facebook.hostFriends.Add(new FacebookUserInfo { id = "8", username = "bob" });
		SystemaScript sys = BootSystem();
		GameObject go = sys.gameObject;
		sys.FacebookLogin(go);
		// Login finishes over frames: the test waits for network loading to end, after which the
		// server has an account under the user's email and player_email is saved.
		Assert.True(EngineHost.RunUntil(() => !sys.network.isLoading, 30));
		Assert.True(server.Accounts.ContainsKey("ann@fb.test"));
		Assert.Equal("ann@fb.test", sys.ppScript.GetString("player_email"));
		Assert.Equal("True", Said(() => sys.FacebookShare(go, "Play it", "n", "c", "d", "p")));
		Assert.Equal("Play it", Facebook.posts.Single()[1]);
		sys.social.FacebookShare("My score");
		Assert.Equal("My score", Facebook.shares.Single().Key);
		Assert.Equal("app_request_complete", Said(() => sys.FacebookInvite(go, "Join")));
		Assert.EndsWith("|bob", Said(() => sys.FacebookFriendsList(go, 20)));
		Assert.Equal("successo: True:true", Said(() => sys.FacebookSubmitPlayerScore(go, 42)));
		Assert.True(sys.social.fbScoreSent);
		// The current-user score request logs this exact text ending in 42.
		Assert.Equal("/***//***/42", Said(() => sys.FacebookLoadCurrentUserScore(go)));
		Assert.EndsWith("|7:Ann:42", Said(() => sys.FacebookLoadScoreListForApp(go)));
		Assert.Equal("cancellato: True:true", Said(() => sys.FacebookDeletePlayerScore(go)));
		Assert.True(sys.social.fbScoreDeleted);
		// Like page: already liked answers at once; not yet opens the page and answers when focus returns.
		string page = sys.settings.likedUsPageId;
		Facebook.likedPages.Add(page);
		// With the page already liked the answer is logged at once; otherwise nothing is logged
		// and the page URL is opened.
		Assert.Equal("True", Said(() => sys.FacebookLikePage(go)));
		Facebook.likedPages.Clear();
		Assert.Equal("", Said(() => sys.FacebookLikePage(go)));
		Assert.Equal(new[] { sys.settings.likedUsPageUrl }, EngineHost.OpenedUrls);
		Facebook.likedPages.Add(page);
		// The answer comes when focus returns and only once: a second focus event logs nothing.
		Assert.Equal("True", Said(() => Facebook.SetFocus(true)));
		Assert.Equal("", Said(() => Facebook.SetFocus(true)));
		// Logged out, a score submit logs a failure naming the request callback; with no host
		// user, login logs a failure naming the user-data callback.
		Facebook.IsLoggedIn = false;
		Assert.Equal("Failed for reson: OnSubmitScoreRequestComplete", Said(() => sys.FacebookSubmitPlayerScore(go, 1)));
		Facebook.hostUser = null;
		Assert.Equal("Failed for reson: OnUserDataLoadFailed", Said(() => sys.FacebookLogin(go)));
		NoErrors();
	}

	static SystemaScript OpenStore(out zStartController menu) {
		// Goes through Play and then Purchase on a fresh start menu, then takes SystemaScript from
		// the zSystem object.
		menu = StartMenu();
		Click("PlayButton");
		Click("PurchaseButton");
		return GameObject.Find("zSystem").GetComponent<SystemaScript>();
	}

	[Fact]
	public void Store_ListsProductsAndUnpaidPurchaseGrantsNothing() {
		zStartController menu;
		SystemaScript sys = OpenStore(out menu);
		Assert.Equal("PurchasePanel", menu.guiControllerScript.currentOpenPanel);
		Assert.Equal(new[] { "1 Life ", "3 Lives ", "5 Lives ", "3 Old Ladies ", "3 Road Works " }, sys.inappProds.Select(p => p.title));
		Assert.Equal(new[] { "0,99 EUR", "1,99 EUR", "2,99 EUR", "0,99 EUR", "0,99 EUR" },
			new[] { "LifeX1", "LifeX3", "LifeX5", "OldLadyX3", "WipX3" }.Select(b => Label(b + "Price")));
		// Each buy button sends its product id, with a lower-case l for the life packs; every
		// purchase fails with a logged warning and grants nothing, so lives stay at 3.
		foreach (string b in new[] { "LifeX1", "LifeX3", "LifeX5", "OldLadyX3", "WipX3" }) Click(b);
		Assert.Equal(new[] { "lifeX1", "lifeX3", "lifeX5", "OldLadyX3", "WipX3" }, sys.inapp.purchaseRequests);
		Assert.Equal(5, EngineHost.Log.Count(l => l == "Warning: Acquisto non andato a buon fine!!"));
		Assert.Equal(3, sys.ppScript.GetInt("lifecount_0"));
		Assert.Equal(0, sys.ppScript.GetInt("num_vecchie"));
		Assert.Equal(0, sys.ppScript.GetInt("num_lavori"));
		NoErrors();
	}

	[Fact]
	public void Store_PaidResultGrantsEachPacksAmount() {
		zStartController menu;
		SystemaScript sys = OpenStore(out menu);
		Func<string, int> lives = id => {
			int before = sys.ppScript.GetInt("lifecount_0");
			// Fakes a successful purchase result sent straight to the menu, and the lambda returns
			// how many lives that pack added.
			menu.gameObject.SendMessage("InAppProductsBoughtCallBack", new UM_PurchaseResult { isSuccess = true, product = new UM_InAppProduct { id = id } });
			return sys.ppScript.GetInt("lifecount_0") - before;
		};
		// Life packs add 1, 3 and 5 lives; the Old Lady and Road Works packs add no lives but 3 of
		// num_vecchie and num_lavori each.
		Assert.Equal(new[] { 1, 3, 5, 0, 0 }, new[] { "lifeX1", "lifeX3", "lifeX5", "OldLadyX3", "WipX3" }.Select(lives));
		Assert.Equal(3, sys.ppScript.GetInt("num_vecchie"));
		Assert.Equal(3, sys.ppScript.GetInt("num_lavori"));
		NoErrors();
	}

	[Fact]
	public void Ads_MoreGames_RateApp() {
		SystemaScript sys = BootSystem();
		sys.MoreGamesOpen();
		Assert.True(sys.web[0].visible);
		sys.MoreGamesClose();
		Assert.False(sys.web[0].visible);
		sys.VideoAdsOpen(sys.gameObject);
		string reward = "Successful video ad thingy con reward: (questa stringa è ignorabile se hai solo un tipo di videoAD) rewardedVideoZone";
		// The rewarded-video line is not logged within the first 30 frames, but is by frame 70.
		EngineHost.Frames(30);
		Assert.DoesNotContain(reward, EngineHost.Log);
		EngineHost.Frames(40);
		Assert.Contains(reward, EngineHost.Log);
		sys.GoogleAdsBannerShow(TextAnchor.UpperCenter);
		sys.GoogleAdsBannerHide();
		sys.GoogleAdsInterstitial();
		// Banner, hide and interstitial calls reach the ads fake in order, with the banner's
		// anchor and size.
		Assert.Equal(new[] { "ShowBanner:UpperCenter:BANNER", "HideBanner", "ShowInterstitial" }, sys.googleAds.calls);
		sys.RateAppPopUp();
		Assert.True(sys.ratePopUp.started);
		Assert.Equal("000000000", sys.ratePopUp.appleId);
		Assert.Equal("market://details?id=com.example.game", sys.ratePopUp.androidAppUrl);
		NoErrors();
	}

	[Fact]
	public void Overlay_SpinnerPopupAndLoadScene() {
		SystemaScript sys = BootSystem();
		Probe probe = new GameObject("Probe").AddComponent<Probe>();
		// One frame first lets Probe's OnGUI run before loading is switched on.
		EngineHost.Frame();
		sys.network.isLoading = true;
		EngineHost.Frame();
		// While loading, the spinner texture is drawn and the click on Go does not reach Probe.
		Press("Go");
		Assert.False(probe.hit);
		Assert.Contains("Texture:loading", EngineHost.Drawn);
		sys.network.isLoading = false;
		EngineHost.Frame();
		Press("Go");
		Assert.True(probe.hit);
		Assert.DoesNotContain("Texture:loading", EngineHost.Drawn);
		Action open = () => sys.sysGui.OpenPopup(new GUIContent("Sure?"), null, new GUIContent("Yes"), probe.gameObject, "quit", new GUIContent("No"));
		open();
		// Declining closes the popup without calling back, even though the Yes button was drawn.
		Press("No");
		Assert.Contains("Button:Yes", EngineHost.Drawn);
		Assert.False(sys.sysGui.popup);
		Assert.True(string.IsNullOrEmpty(probe.callback));
		open();
		Press("Yes");
		Assert.False(sys.sysGui.popup);
		Assert.Equal("quit", probe.callback);
		// LoadScene draws the bgLoadScene art on the next frame, and level 001 is loaded within
		// the RunUntil limit.
		sys.sysGui.LoadScene("001");
		EngineHost.Frame();
		Assert.Contains("Texture:bgLoadScene", EngineHost.Drawn);
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "001", 20));
		// A confirm whose callback starts a scene load: the loading art shows after the popup closes.
		probe = new GameObject("Probe").AddComponent<Probe>();
		sys.sysGui.OpenPopup(new GUIContent("Go on?"), null, new GUIContent("Yes"), probe.gameObject, "load", new GUIContent("No"));
		Press("Yes");
		// One extra frame after the popup closes lets the loading art draw.
		EngineHost.Frame();
		Assert.Contains("Texture:bgLoadScene", EngineHost.Drawn);
		NoErrors();
	}

	[Fact]
	public void Popup_CallbackWithoutConfirmShowsOneButtonThatFiresIt() {
		SystemaScript sys = BootSystem();
		Probe probe = new GameObject("Probe").AddComponent<Probe>();
		EngineHost.Frame();
		// With a null confirm button only the OK button is drawn, besides Probe's Go, and pressing
		// it fires the callback and closes the popup.
		sys.sysGui.OpenPopup(new GUIContent("Saved"), null, null, probe.gameObject, "ok", new GUIContent("OK"));
		EngineHost.Frame();
		Assert.Equal(new[] { "Button:OK" }, EngineHost.Drawn.Where(d => d.StartsWith("Button:") && d != "Button:Go"));
		Press("OK");
		Assert.Equal("ok", probe.callback);
		Assert.False(sys.sysGui.popup);
		NoErrors();
	}
}
