// The host's levels and prefabs: what the game's Unity scenes would hold, built on the engine stand-in, with only
// the objects that the scripts look up by name. The tests build their levels with these too.
using System;
using UnityEngine;

/// <summary>
/// systemPrefab is set by Setup and read by SystemObject, so Setup must run before any level
/// function. Every level calls SystemObject first, so the zSystem copy exists before the level's
/// other objects are made.
/// </summary>
public static class Scenes {
	public static GameObject systemPrefab;

	/// <summary>
	/// Builds one object. It is named, then put under parent when one is given (null leaves it at
	/// the scene root), then given each listed component in the order listed. The scripts find
	/// these objects by name, so the names must match exactly.
	/// </summary>
	public static GameObject Make(string name, GameObject parent, params Type[] components) {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// A bare object that carries only a UILabel.
	/// </summary>
	public static GameObject Label(string name, GameObject parent) {
		return Make(name, parent, typeof(UILabel));
	}

	// A clickable NGUI button: a collider, and a label child when a label name is given.
	public static GameObject Button(string name, GameObject parent, string label = null) {
		GameObject go = Make(name, parent, typeof(BoxCollider));
		// The label is a child of the button, and it is named by label, not by the button's name.
		if (label != null) Label(label, go);
		return go;
	}

	static Texture2D Blank(string name, int width = 4, int height = 4) {
		Texture2D t = new Texture2D(width, height);
		t.name = name;
		return t;
	}

	// Registers the levels and resources, with the zSystem prefab pointed at the game server stand-in.
	public static void Setup(string daUrl) {
		// Clearing first means a second call to Setup, such as one per test, doesn't leave the
		// store with duplicate products.
		UM_BillingExample.StoreProducts.Clear();
		UM_BillingExample.StoreProducts.Add(new UM_InAppProduct("lifeX1", "1 Life (Truck Game)", "One more life", "0,99 EUR", true));
		UM_BillingExample.StoreProducts.Add(new UM_InAppProduct("lifeX3", "3 Lives (Truck Game)", "Three more lives", "1,99 EUR", true));
		UM_BillingExample.StoreProducts.Add(new UM_InAppProduct("lifeX5", "5 Lives (Truck Game)", "Five more lives", "2,99 EUR", true));
		UM_BillingExample.StoreProducts.Add(new UM_InAppProduct("OldLadyX3", "3 Old Ladies (Truck Game)", "Three old ladies", "0,99 EUR", true));
		UM_BillingExample.StoreProducts.Add(new UM_InAppProduct("WipX3", "3 Road Works (Truck Game)", "Three road works", "0,99 EUR", true));
		// systemPrefab is only the template that SystemObject copies into each level. Everything
		// below is built under its root.
		systemPrefab = EngineHost.MakePrefab("zSystem", root => {
			root.AddComponent<SystemaScript>();
			SystemGUI gui = root.AddComponent<SystemGUI>();
			gui.skin = new GUISkin();
			gui.loadSettings.loading = Blank("loading", 4, 8);
			gui.loadSettings.bgLoad = Blank("bgLoad");
			gui.loadSettings.bgLoadScene = new Texture[] { Blank("bgLoadScene") };
			Make("Network", root, typeof(NetworkGalvalixBased), typeof(NetworkGalvalixLogin), typeof(SystemPlayerPrefs), typeof(LanguageController)).GetComponent<NetworkGalvalixLogin>().daUrl = daUrl;
			Make("Billing", root, typeof(UM_BillingExample));
			Make("Social", root, typeof(SocialBehave));
			Make("Ads", root, typeof(BannerBehave), typeof(UnityAds), typeof(UnityAdsTest));
			Make("WebView", root, typeof(UniWebView));
		});
		// The truck is registered as a resource under the path "Trucks/Truck", not placed in a
		// level.
		EngineHost.RegisterResource("Trucks/Truck", EngineHost.MakePrefab("Truck", truck => {
			truck.AddComponent<TruckController>();
			truck.AddComponent<Animator>();
			truck.AddComponent<SwiftShadow>();
			// The child named "truck" gets a Renderer with three materials, each made with a null
			// shader.
			Make("truck", truck, typeof(Renderer)).renderer.materials = new Material[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
			GameObject particles = Make("Particles", truck);
			Make("Smoke", particles, typeof(ParticleSystem));
			Make("Sparks", particles, typeof(ParticleSystem));
		}));
		// Each level is registered by name together with the function that builds it.
		EngineHost.RegisterLevel("StartMenu", StartMenu);
		EngineHost.RegisterLevel("001", Level001);
	}

	// Every level of the game holds an instance of the zSystem prefab.
	public static void SystemObject() {
		// The copy is renamed after instantiating, so scripts find it as exactly "zSystem"
		// whatever name the copy came out with.
		UnityEngine.Object.Instantiate(systemPrefab).name = "zSystem";
	}

	public static void Level001() {
		SystemObject();
		Make("Main Camera", null, typeof(Camera), typeof(MusicContro));
		Make("TruckoTruck", null, typeof(zTruckoTruckController));
	}

	public static void StartMenu() {
		SystemObject();
		Make("Main Camera", null, typeof(Camera), typeof(MusicContro));
		Make("ChallengeGUI", null, typeof(ChallengeGUI));
		Make("TruckStart", null);
		// TruckEnd sits 6 units along x from TruckStart, which stays at the origin.
		Make("TruckEnd", null).transform.position = new Vector3(6, 0, 0);

		// Each panel is a root object. Only SkipLoginButton gets a child, and the two other login
		// windows stay empty.
		GameObject login = Make("LoginPanel", null);
		Button("SkipLoginButton", Make("LoginWindow", login));
		Make("LoggedWindow", login);
		Make("YouMustLoginPanel", login);

		GameObject start = Make("StartPanel", null);
		Button("SettingsButton", start);
		Button("PlayButton", start, "PlayLabel");
		Button("ChallengeButton", start);
		Button("TruckoTruck", start);

		GameObject play = Make("PlayPanel", null);
		// StartMenuButton also occurs under SettingsPanel's Sprite and under ChallengePanel. A
		// bare-name GameObject.Find gives the first active one in creation order, so a lookup that
		// needs a given one uses a path such as "PlayPanel/StartMenuButton".
		Button("StartMenuButton", play);
		Button("NewGameButton", play, "NewGameLabel");
		Button("ContinueButton", play, "ContinueLabel");
		Button("PurchaseButton", play, "StoreLabel");
		Button("MoreGamesButton", play, "MoreGamesLabel");

		GameObject difficulty = Make("DifficultyPanel", null);
		Button("PlayMenuButton", difficulty);
		Button("EasyButton", difficulty, "EasyLabel");
		Button("NormalButton", difficulty, "NormalLabel");
		Button("HardButton", difficulty, "HardLabel");

		GameObject settings = Make("SettingsPanel", null);
		Label("SettingsLabel", settings);
		GameObject sprite = Make("Sprite", Make("SettingsWindow", settings));
		// The tutorial button is also a UIToggle.
		Button("TutorialButton", sprite, "TutorialButtonLabel").AddComponent<UIToggle>();
		// LanguageButton holds a Flags child whose sprites, "en" and "it", are named like
		// LanguageController's language codes.
		GameObject flags = Make("Flags", Button("LanguageButton", sprite));
		Make("en", flags, typeof(UISprite));
		Make("it", flags, typeof(UISprite));
		// Each audio button gets an On and an Off child.
		foreach (string audio in new string[] { "MusicButton", "SoundButton" }) {
			GameObject b = Button(audio, sprite);
			Make("On", b);
			Make("Off", b);
		}
		Button("CreditsButton", sprite);
		Button("StartMenuButton", sprite);

		GameObject credits = Make("CreditsPanel", null);
		Label("CreditsTitleLabel", credits);
		Label("CreditsLabel", credits);
		Button("SettingsMenuButton", credits);

		GameObject popup = Make("PopupPanel", null);
		Label("PopupLabel", popup);
		GameObject popupWindow = Make("PopupWindow", popup);
		Label("PopupTextLabel", popupWindow);
		Button("CloseButton", popupWindow);
		Button("NoButton", popupWindow);
		Button("YesButton", popupWindow);

		GameObject purchase = Make("PurchasePanel", null);
		// Each product gets a button named after it, with a label named after it plus "Price": for
		// example LifeX1 and LifeX1Price.
		foreach (string product in new string[] { "LifeX1", "LifeX3", "LifeX5", "OldLadyX3", "WipX3" })
			Button(product, purchase, product + "Price");
		Button("PlayMenuButton", purchase);

		GameObject challenge = Make("ChallengePanel", null);
		Button("StartMenuButton", challenge);
		Button("Tab-Fast", challenge);
		Button("Tab-Super", challenge);
		GameObject challengeWindow = Make("ChallengeWindow", challenge);
		GameObject present = Make("ChallengePresent", challengeWindow);
		Button("ContinueChallengeButton", present);
		Button("GiveUpChallengeButton", present);
		// NewChallengeButton sits under ChallengeList, a sibling of ChallengePresent in the same
		// window.
		Button("NewChallengeButton", Make("ChallengeList", challengeWindow));

		GameObject chooseFriend = Make("ChooseFriendPanel", null);
		Button("ChallengeMenuButton", chooseFriend);
		Button("RandomFriendButton", chooseFriend);

		GameObject launch = Make("DifficultyLaunchChallengePanel", null);
		Button("ChooseFriendMenuButton", launch);
		Button("NumLevelLeftArrow", launch);
		Button("NumLevelRightArrow", launch);
		Label("NumLevelValueLabel", launch);

		GameObject summary = Make("SummaryChallengePanel", null);
		Button("ChallengeMenuButton", summary);
		GameObject summarySprite = Make("Sprite", Make("SummaryWindow", summary));
		Button("AcceptChallengeButton", summarySprite);
		Button("RevengeChallengeButton", summarySprite);
		Button("ShareChallengeButton", summarySprite);

		GameObject accept = Make("DifficultyAcceptChallengePanel", null);
		Button("ChallengeMenuButton", accept);
		// Both challenge difficulty panels get the same three buttons without labels. Together
		// with DifficultyPanel's labelled ones, each of these names occurs three times in the
		// level.
		foreach (GameObject panel in new GameObject[] { launch, accept }) {
			Button("EasyButton", panel);
			Button("NormalButton", panel);
			Button("HardButton", panel);
		}

		// Made last, so every panel above already exists when this controller is added.
		Make("StartController", null, typeof(zStartController));
	}
}
