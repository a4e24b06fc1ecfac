/*
 * Drives the start menu from end to end by clicking objects by name: panel navigation, difficulty
 * choice, the new-game warning, the truck intro that loads level 001, when Continue works,
 * settings for tutorial, language and audio, the store and the challenge flow. Each test opens
 * StartMenu, clicks, runs frames, and then reads the open panel name from guiControllerScript,
 * label texts, player prefs on the zSystem object and which level has loaded. Level loads are
 * awaited through RunUntil, and several checks open StartMenu again because the menu reads saved
 * state when it starts.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class StartMenuTests : GameTest {
	/// <summary>
	/// Names, En and It line up by index, so Labels can be compared with En or It as a whole.
	/// </summary>
	static readonly string[] Names = { "NewGameLabel", "MoreGamesLabel", "ContinueLabel", "EasyLabel", "NormalLabel", "HardLabel", "PlayLabel", "TutorialButtonLabel", "SettingsLabel", "CreditsTitleLabel", "PopupLabel", "StoreLabel" };
	static readonly string[] En = { "New game", "More games", "Continue", "Easy", "Normal", "Hard", "Play", "Tutorial", "Settings", "Credits", "Warning", "Store" };
	static readonly string[] It = { "Nuova partita", "Altri giochi", "Continua", "Facile", "Normale", "Difficile", "Gioca", "Tutorial", "Impostazioni", "Crediti", "Attenzione", "Negozio" };
	static readonly string[] Products = { "LifeX1", "LifeX3", "LifeX5", "OldLadyX3", "WipX3" };

	static SystemPlayerPrefs PP { get { return GameObject.Find("zSystem").GetComponent<SystemaScript>().ppScript; } }
	static string Open(zStartController s) { return s.guiControllerScript.currentOpenPanel; }
	/// <summary>
	/// An object counts as active when GameObject.Find returns it.
	/// </summary>
	static bool Active(string name) { return GameObject.Find(name) != null; }
	static bool Loads(string level) { return EngineHost.RunUntil(() => Application.loadedLevelName == level, 600); }
	/// <summary>
	/// Counts truck explosions by their disappear sound events.
	/// </summary>
	static int Exploded() { return MasterAudio.Events.Count(e => e == "truckDisappearGame"); }
	// Label text wherever it is, inactive panels too.
	static string Text(zStartController s, string name) {
		GUIController g = s.guiControllerScript;
		return new[] { g.startPanel, g.playPanel, g.difficultyPanel, g.settingsPanel, g.creditsPanel, g.popupPanel }
			.SelectMany(p => p.GetComponentsInChildren<UILabel>(true)).First(l => l.name == name).text;
	}
	static string[] Labels(zStartController s) { return Names.Select(n => Text(s, n)).ToArray(); }
	static bool Icon(zStartController s, string button, string state) {
		return s.guiControllerScript.settingsPanel.Find("SettingsWindow/Sprite/" + button + "/" + state).gameObject.activeSelf;
	}
	/// <summary>
	/// Continue's availability is read from whether its collider is enabled.
	/// </summary>
	static bool ContinueOn(zStartController s) { return s.guiControllerScript.playPanel.Find("ContinueButton").collider.enabled; }
	/// <summary>
	/// Single throws unless exactly one flag is enabled.
	/// </summary>
	static string Flag(zStartController s) { return s.guiControllerScript.flagsArray.Single(f => f.enabled).name; }
	// The two trucks, the leading one first.
	static TruckController[] Trucks() {
		// Sorted by x, largest first, so the truck furthest along comes first.
		return Object.FindObjectsOfType(typeof(TruckController)).Cast<TruckController>().OrderByDescending(t => t.transform.position.x).ToArray();
	}

	[Fact]
	public void BootShowsStartPanelTrucksLabelsAndNavigates() {
		zStartController s = StartMenu();
		TruckController[] t = Trucks();
		Assert.Equal(2, t.Length);
		// After 30 frames the leading truck has moved past x 0.5 while the second still waits at
		// -0.7.
		EngineHost.Frames(30);
		Assert.True(t[0].transform.position.x > 0.5f);
		Assert.Equal(-0.7f, t[1].transform.position.x, 3);
		Assert.Contains("truckIdleGame", MasterAudio.Events);
		Assert.Equal("StartPanel", Open(s));
		Assert.False(Active("PlayPanel") || Active("SettingsPanel") || Active("LoginPanel"));
		Assert.Equal(En, Labels(s));
		Assert.EndsWith("Jerry is still alive. Thanks for playing", Text(s, "CreditsLabel"));
		Assert.True(Icon(s, "MusicButton", "On") && !Icon(s, "MusicButton", "Off") && Icon(s, "SoundButton", "On") && !Icon(s, "SoundButton", "Off"));
		Assert.True(s.guiControllerScript.loginWindow.activeSelf);
		Assert.False(s.guiControllerScript.loggedWindow.activeSelf);
		Assert.False(ContinueOn(s));
		// Each pair is a button and the panel it opens; StartMenuButton must bring StartPanel back
		// every time.
		foreach (string[] p in new[] { new[] { "SettingsButton", "SettingsPanel" }, new[] { "PlayButton", "PlayPanel" }, new[] { "ChallengeButton", "ChallengePanel" } }) {
			Click(p[0]);
			Assert.True(Active(p[1]) && !Active("StartPanel"), p[0]);
			Click("StartMenuButton");
			Assert.True(Active("StartPanel") && !Active(p[1]), p[0]);
			Assert.Equal("StartPanel", Open(s));
		}
		NoErrors();
	}

	[Fact]
	public void DifficultyButtonsSaveDifficultyAndModeThenGameLoads() {
		// Each pair is a button and the difficulty it saves; game_mode is set to 2 first so its
		// reset to 0 can be seen.
		foreach (string[] d in new[] { new[] { "EasyButton", "1" }, new[] { "NormalButton", "2" }, new[] { "HardButton", "3" } }) {
			zStartController s = StartMenu();
			PP.SetInt("game_mode", 2);
			Click("PlayButton");
			Click("NewGameButton");
			Assert.Equal("DifficultyPanel", Open(s));
			Click(d[0]);
			Assert.Equal(int.Parse(d[1]), PP.GetInt("difficulty_0"));
			Assert.Equal(0, PP.GetInt("game_mode"));
		}
		NoErrors();
		// A level load started by the difficulty click is awaited only once the loop has run.
		Assert.True(Loads("Game"));
	}

	[Fact]
	public void NewGameOverAGameInProgressAsksFirst() {
		SystemPlayerPrefs pp = BootSystem().ppScript;
		// A game in progress is level 4 with 1 life and score 50.
		pp.SetInt("current_level_0", 4);
		pp.SetInt("lifecount_0", 1);
		pp.SetInt("final_score_0", 50);
		zStartController s = StartMenu();
		Click("PlayButton");
		Click("NewGameButton");
		Assert.Equal("PopupPanel", Open(s));
		Assert.Equal("A game is already in progress. Start a new one and lose it?", Label("PopupTextLabel"));
		Assert.True(Active("YesButton") && Active("NoButton") && !Active("CloseButton"));
		Click("NoButton");
		Assert.Equal("PlayPanel", Open(s));
		Assert.Equal(4, pp.GetInt("current_level_0"));
		Click("NewGameButton");
		// Confirming resets the saved game to level 1, 3 lives and score 0, and goes on to the
		// difficulty panel.
		Click("YesButton");
		Assert.Equal("DifficultyPanel", Open(s));
		Assert.Equal(new[] { 1, 3, 0 }, new[] { pp.GetInt("current_level_0"), pp.GetInt("lifecount_0"), pp.GetInt("final_score_0") });
		NoErrors();
	}

	[Fact]
	public void TruckoTruckDrivesSecondTruckExplodesBothThenLoads001() {
		StartMenu();
		TruckController[] t = Trucks();
		// The click hides the start panel, then the second truck starts moving from -0.7.
		Click("TruckoTruck");
		Assert.False(Active("StartPanel"));
		EngineHost.Frames(5);
		Assert.True(t[1].transform.position.x > -0.7f);
		// Both trucks explode while the start menu is still loaded; level 001 loads afterwards.
		Assert.True(EngineHost.RunUntil(() => Exploded() == 2, 400));
		Assert.True(t.SelectMany(x => x.truckParticles).All(p => p.isPlaying));
		Assert.Equal("StartMenu", Application.loadedLevelName);
		Assert.True(Loads("001"));
		NoErrors();
	}

	// Continue: collider off only on level 1 with no saved state; then a click does nothing.
	[Fact]
	public void ContinueOnlyWithAGameInProgress() {
		zStartController s = StartMenu();
		Click("PlayButton");
		Assert.False(ContinueOn(s));
		Click("ContinueButton");
		// With Continue off, 400 frames pass with no explosion and no load.
		EngineHost.Frames(400);
		Assert.Equal("PlayPanel", Open(s));
		Assert.Equal(0, Exploded());
		Assert.Equal("StartMenu", Application.loadedLevelName);
		// Either a saved level state or a current level past 1 turns Continue on; StartMenu is
		// opened again for each check.
		PP.SetString("state_level_0", "saved");
		Assert.True(ContinueOn(StartMenu()));
		PP.SetString("state_level_0", "");
		PP.SetInt("current_level_0", 2);
		Assert.True(ContinueOn(StartMenu()));
		NoErrors();
		Click("PlayButton");
		Click("ContinueButton");
		// From a game in progress, Continue first blows up both trucks and then loads Game.
		Assert.True(Loads("Game"));
		Assert.Equal(2, Exploded());
	}

	[Fact]
	public void SettingsTutorialLanguageAndCredits() {
		zStartController s = StartMenu();
		Click("SettingsButton");
		Assert.True(s.guiControllerScript.tutorialButton.value);
		Click("TutorialButton");
		Assert.False(s.guiControllerScript.tutorialButton.value);
		// The tutorial setting is written to PlayerPrefs.txt at once, as a tab-separated line of
		// key, type and value.
		Assert.Contains("tutorial\tb\tFalse", File.ReadAllLines(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));
		Assert.Equal("en", Flag(s));
		// The language button moves on to the next flag, saves its code and translates every
		// label.
		Click("LanguageButton");
		Assert.Equal("it", Flag(s));
		Assert.Equal("it", PP.GetString("language"));
		Assert.Equal(It, Labels(s));
		Click("CreditsButton");
		Assert.Equal("CreditsPanel", Open(s));
		Assert.True(Active("CreditsLabel") && !Active("SettingsPanel"));
		Click("SettingsMenuButton");
		Assert.Equal("SettingsPanel", Open(s));
		NoErrors();
	}

	[Fact]
	public void LanguageWrapsFromTheLastFlagToTheFirst() {
		BootSystem().langScript.SetLanguage("it");
		zStartController s = StartMenu();
		Assert.Equal("it", Flag(s));
		Click("SettingsButton");
		// From it, the last flag, one click wraps round to en.
		Click("LanguageButton");
		Assert.Equal("en", Flag(s));
		Assert.Equal("en", PP.GetString("language"));
		Assert.Equal(En, Labels(s));
		NoErrors();
	}

	[Fact]
	public void AudioTogglesMoveIconsAndAreSavedBeforeALevelLoads() {
		zStartController s = StartMenu();
		Click("SettingsButton");
		Click("MusicButton");
		Click("SoundButton");
		string[] leads = { "Lead0", "Lead1", "Lead2", "Lead3" };
		// Both toggles off still play Lead0 to Lead3, but muted, along with Gameplay.
		Assert.Equal(leads, MasterAudio.Played);
		Assert.Equal(new[] { "Gameplay" }.Concat(leads), MasterAudio.Muted.OrderBy(m => m));
		Assert.True(!Icon(s, "MusicButton", "On") && Icon(s, "MusicButton", "Off") && !Icon(s, "SoundButton", "On") && Icon(s, "SoundButton", "Off"));
		// Sound back on unmutes only Gameplay; music back on clears every mute.
		Click("SoundButton");
		Assert.Equal(leads, MasterAudio.Muted.OrderBy(m => m));
		Assert.True(Icon(s, "SoundButton", "On") && !Icon(s, "SoundButton", "Off"));
		Click("MusicButton");
		Assert.Empty(MasterAudio.Muted);
		Assert.True(Icon(s, "MusicButton", "On") && !Icon(s, "MusicButton", "Off"));
		Click("MusicButton");
		// The music setting is not saved on the click: audio_music is still true here and turns
		// false only once level 001 loads.
		Assert.True(PP.GetBool("audio_music"));
		Click("StartMenuButton");
		Click("TruckoTruck");
		Assert.True(Loads("001"));
		Assert.False(PP.GetBool("audio_music"));
		Assert.True(PP.GetBool("audio_gameplay"));
		// With the mutes cleared by hand, reopening the menu mutes the leads again from the saved
		// prefs.
		MasterAudio.Muted.Clear();
		StartMenu();
		Assert.Equal(leads, MasterAudio.Muted.OrderBy(m => m));
		NoErrors();
	}

	[Fact]
	public void PurchaseShowsPricesAndBuyButtonsReachBilling() {
		zStartController s = StartMenu();
		Click("PlayButton");
		Click("PurchaseButton");
		Assert.Equal("PurchasePanel", Open(s));
		Assert.Equal(new[] { "0,99 EUR", "1,99 EUR", "2,99 EUR", "0,99 EUR", "0,99 EUR" }, Products.Select(p => Label(p + "Price")));
		foreach (string p in Products) Click(p);
		// The buy requests reach the Billing child of zSystem with the same lower-case life ids as
		// in the store tests.
		Assert.Equal(new[] { "lifeX1", "lifeX3", "lifeX5", "OldLadyX3", "WipX3" }, GameObject.Find("zSystem/Billing").GetComponent<UM_BillingExample>().purchaseRequests);
		Click("PlayMenuButton");
		Assert.Equal("PlayPanel", Open(s));
		NoErrors();
	}

	[Fact]
	public void PurchaseWithoutProductsShowsNoConnectionAndCloseGoesBack() {
		// With no store products the Purchase button shows the no-connection popup with only a
		// Close button.
		UM_BillingExample.StoreProducts.Clear();
		zStartController s = StartMenu();
		Click("PlayButton");
		Click("PurchaseButton");
		Assert.Equal("PopupPanel", Open(s));
		Assert.Equal("No connection. Please try again later.", Label("PopupTextLabel"));
		Assert.True(Active("CloseButton") && !Active("YesButton") && !Active("NoButton"));
		Click("CloseButton");
		Assert.Equal("PlayPanel", Open(s));
		Click("StartMenuButton");
		Assert.Equal("StartPanel", Open(s));
		NoErrors();
	}

	[Fact]
	public void ChallengeTabsFriendsLevelCountAndAccept() {
		Facebook.hostUser = new FacebookUserInfo { id = "1", username = "me" };
		Facebook.hostFriends.Add(new FacebookUserInfo { id = "2", username = "Anna" });
		zStartController s = StartMenu();
		// Login is set after the menu starts, before the challenge panel opens.
		Facebook.IsLoggedIn = true;
		ChallengeGUI cg = GameObject.Find("ChallengeGUI").GetComponent<ChallengeGUI>();
		Click("ChallengeButton");
		Assert.True(Active("ChallengeList") && Active("NewChallengeButton") && !Active("ChallengePresent"));
		Click("Tab-Super");
		Assert.False(Active("NewChallengeButton"));
		// The Super tab hides NewChallengeButton and sets the list name to challenge_1.
		Assert.Equal("challenge_1", cg.nameList);
		Click("Tab-Fast");
		Assert.True(Active("NewChallengeButton"));
		Click("NewChallengeButton");
		Assert.Equal("ChooseFriendPanel", Open(s));
		Assert.True(EngineHost.RunUntil(() => EngineHost.Drawn.Contains("Label:Anna"), 5));
		Click("RandomFriendButton");
		Assert.Equal("DifficultyLaunchChallengePanel", Open(s));
		Assert.Equal("3", Label("NumLevelValueLabel"));
		// 1/3/5 wraps at both ends.
		string counts = "";
		// From 3, Left gives 1, Left wraps to 5, Right wraps to 1, then Right gives 3 and 5, so
		// the labels read 15135.
		foreach (string arrow in new[] { "Left", "Left", "Right", "Right", "Right" }) {
			Click("NumLevel" + arrow + "Arrow");
			counts += Label("NumLevelValueLabel");
		}
		Assert.Equal("15135", counts);
		// The summary panel is opened directly so that Accept can be clicked.
		s.guiControllerScript.ActivateOnlyOnePanel("SummaryChallengePanel");
		Click("AcceptChallengeButton");
		Assert.Equal("DifficultyAcceptChallengePanel", Open(s));
		NoErrors();
	}
}
