/*
 * Boots the game system against the test server and checks the checked player-prefs store, the
 * per-mode game layer, login sync, string encryption, account calls and language handling.
 * EngineHost and the server object are shared by every test. Restart carries the saved prefs file
 * into a fresh engine run, so a test can check what survives a relaunch. Login and Run pump the
 * engine until the network's isLoading flag drops, and fail when the limit of 300 passes first.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SystemTests : GameTest {
	// A new engine run that starts from the prefs file of the run before.
	void Restart(string path) {
		// Reset comes before the copy: File.Copy without overwrite throws if the target exists, so
		// the new run must not have a prefs file there yet.
		EngineHost.Reset();
		Scenes.Setup(server.Url);
		File.Copy(Path.Combine(path, "PlayerPrefs.txt"), Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.txt"));
	}

	static bool Run(MonoBehaviour by, IEnumerator routine, SystemaScript sys) {
		by.StartCoroutine(routine);
		// isLoading is not raised here, so the wait only covers the request if the routine raises
		// the flag itself.
		return EngineHost.RunUntil(() => !sys.network.isLoading, 300);
	}

	static void Login(SystemaScript sys, string email, string password, string name) {
		// The flag is raised before the callback so that RunUntil cannot see a stale false and
		// return before the login request starts.
		sys.network.isLoading = true;
		// The array order is email, name, password, social, then "0", which is not the parameter
		// order; the "facebook" entry is what later shows up as player_social.
		sys.FacebookLoginSuccess(new[] { email, name, password, "facebook", "0" });
		Assert.True(EngineHost.RunUntil(() => !sys.network.isLoading, 300));
	}

	[Fact]
	public void SystemBootsOnceSeedsDefaultsAndLaterAddsOnlyMissingKeys() {
		SystemaScript sys = BootSystem();
		SystemPlayerPrefs pp = sys.ppScript;
		EngineHost.LoadLevel("001");
		// Loading a level must leave the booted system in place and must not create a second copy.
		Assert.Same(sys, Object.FindObjectsOfType(typeof(SystemaScript)).Single());
		Assert.Equal(1, sys.settings.idGameGALVALIX);
		Assert.Equal("market://details?id=com.example.game", sys.settings.rateAppIDand);
		Assert.Equal("https://example.com/page", sys.social.fbSettings.likedUsPageUrl);
		Assert.Equal(1, pp.game);
		Assert.True(pp.GetBool("install"));
		Assert.Equal("inApp", pp.GetString("player_social"));
		// Each default table must match what the store returns, so every seeded key was written
		// with its default value.
		foreach (DictionaryEntry d in sys.ppInt) Assert.Equal(d.Value, pp.GetInt((string)d.Key));
		foreach (DictionaryEntry d in sys.ppBool) Assert.Equal(d.Value, pp.GetBool((string)d.Key));
		foreach (DictionaryEntry d in sys.ppString) Assert.Equal(d.Value, pp.GetString((string)d.Key));
		foreach (DictionaryEntry d in sys.ppFloat) Assert.Equal(d.Value, pp.GetFloat((string)d.Key));
		// 7 differs from the seeded value, so the check after the restart can tell whether boot
		// overwrote existing keys.
		pp.SetInt("lifecount_0", 7);
		NoErrors();

		// An older install: its file lacks a key that the game now seeds.
		string path = EngineHost.PersistentDataPath, file = Path.Combine(path, "PlayerPrefs.txt");
		// Prefs lines start with the key and a tab, so this drops only the num_lavori entry and
		// keeps the rest of the file.
		File.WriteAllLines(file, File.ReadAllLines(file).Where(l => !l.StartsWith("num_lavori\t")));
		Restart(path);
		pp = BootSystem().ppScript;
		// Boot keeps the stored 7, yet seeds the missing key with its default of 0.
		Assert.Equal(7, pp.GetInt("lifecount_0"));
		Assert.True(pp.HasKey("num_lavori"));
		Assert.Equal(0, pp.GetInt("num_lavori"));
		NoErrors();
	}

	[Fact]
	public void CheckedPrefsRefuseUnknownKeysAndSurviveReload() {
		SystemPlayerPrefs pp = BootSystem().ppScript;
		// Writing a key missing from the default tables is refused and logs one error; the
		// GetString on the next lines logs a second and returns "!ERROR!".
		pp.SetInt("no_such_key", 5);
		Assert.False(pp.HasKey("no_such_key"));
		Assert.Equal("!ERROR!", pp.GetString("no_such_key"));
		Assert.Equal(2, EngineHost.Log.Count(l => l == "Error: Non esiste la chiave: no_such_key"));
		// With the two extra true arguments the unknown key is stored, and GetInt with true reads
		// it without an error.
		pp.SetInt("no_such_key", 5, true, true);
		Assert.Equal(5, pp.GetInt("no_such_key", true));
		pp.SetBool("tutorial", false);
		pp.SetString("state_level_0", "2;1;0", false);
		pp.SetFloat("total_time_played_0", 12.5f, false);
		pp.Flush();
		// The count stays at 2, so the calls after the refused key logged nothing.
		Assert.Equal(2, EngineHost.Log.Count(l => l.StartsWith("Error")));

		Restart(EngineHost.PersistentDataPath);
		pp = BootSystem().ppScript;
		Assert.Equal("2;1;0", pp.GetString("state_level_0"));
		Assert.Equal(12.5f, pp.GetFloat("total_time_played_0"));
		Assert.False(pp.GetBool("tutorial"));
		// After a reload the added key reads without the extra flag and logs no error.
		Assert.Equal(5, pp.GetInt("no_such_key"));
		NoErrors();
	}

	[Fact]
	public void GameLayerKeepsKeysPerModeAndPicksNextLevel() {
		SystemaScript sys = BootSystem();
		GameLayer single = new GameLayer(sys);
		// In mode 0 "lifecount" maps to lifecount_0: 3 by default, plus AddLife's 1, gives 4.
		Assert.Equal(3, single.LayerGetInt("lifecount", false));
		single.LayerSetInt("lifecount", single.LayerGetInt("lifecount", false) + single.AddLife(), false);
		Assert.Equal(4, sys.ppScript.GetInt("lifecount_0"));
		Assert.Equal(6, single.GetNextLevel(5));
		sys.ppScript.SetInt("game_mode", 1);
		GameLayer super = new GameLayer(sys);
		// Mode 1 keeps its own key, so writing 2 leaves lifecount_0 at 4.
		super.LayerSetInt("lifecount", 2, false);
		Assert.Equal(2, super.LayerGetInt("lifecount", false));
		Assert.Equal(4, sys.ppScript.GetInt("lifecount_0"));
		Assert.Equal(6, super.GetNextLevel(5));
		Assert.Equal(1, super.AddLife());
		sys.ppScript.SetInt("game_mode", 2);
		GameLayer fast = new GameLayer(sys);
		// Mode 2 seeds a level list; GetNextLevel(1) returns 4, the entry after 1 in 3/1/4/2/5,
		// while modes 0 and 1 just add one.
		Assert.Equal("3/1/4/2/5", fast.LayerGetString("random_levels", true));
		Assert.Equal(4, fast.GetNextLevel(1));
		Assert.Equal(3, fast.LayerGetInt("lifecount", false));
		fast.LayerSetString("state_level", "2", false);
		fast.LayerSetFloat("total_time_played", 1.5f, false);
		Assert.Equal("2", fast.LayerGetString("state_level", false));
		Assert.Equal(1.5f, fast.LayerGetFloat("total_time_played", false));
		// Values written in fast mode stay invisible to the other modes and to the _0 keys.
		Assert.Equal("", super.LayerGetString("state_level", false));
		Assert.Equal(0f, sys.ppScript.GetFloat("total_time_played_0"));
		Assert.Equal(1, fast.AddLife());
		NoErrors();
	}

	[Fact]
	public void FastModeEndsAfterTheLastLevelOfItsList() {
		SystemaScript sys = BootSystem();
		sys.ppScript.SetInt("game_mode", 2);
		sys.ppScript.SetString("random_levels", "4/9/2");
		GameLayer fast = new GameLayer(sys);
		// With 4/9/2, the level after 9 is 2; the last entry (2) and a level not in the list (7)
		// both give -1.
		Assert.Equal(2, fast.GetNextLevel(9));
		Assert.Equal(-1, fast.GetNextLevel(2));
		Assert.Equal(-1, fast.GetNextLevel(7));
	}

	[Fact]
	public void LoginDownloadsOnNewDeviceThenUploadsAndSavesPlayer() {
		GameServer.Account acc = server.AddAccount("jo@mail.com", "pw", "Jo");
		acc.Prefs["lifecount_0"] = "9";
		acc.Prefs["tutorial"] = "False";
		acc.Prefs["random_levels"] = "2/1";
		SystemaScript sys = BootSystem();
		NetworkGalvalixLogin login = sys.loginScript;
		SystemPlayerPrefs pp = sys.ppScript;
		// The shipped server address is encrypted; the tests point the prefab at the loopback stand-in.
		Assert.StartsWith("https://", new NetworkGalvalixLogin().daUrl);
		Login(sys, "jo@mail.com", "pw", "fbname");
		Assert.True(login.login_ok);
		Assert.Equal("login", login.login_type);
		Assert.Equal(acc.Id, login.login_user);
		// On a device the account has not seen, the server's prefs are downloaded, and acc.Fields
		// stays empty because nothing is uploaded.
		Assert.Equal(9, pp.GetInt("lifecount_0"));
		Assert.False(pp.GetBool("tutorial"));
		Assert.Equal("2/1", pp.GetString("random_levels"));
		Assert.Empty(acc.Fields);
		Assert.Equal("jo@mail.com", pp.GetString("player_email"));
		// The stored name comes from the account ("Jo"), not from the name passed with the social
		// login.
		Assert.Equal("Jo", pp.GetString("player_name"));
		Assert.Equal("pw", pp.GetString("player_password"));
		Assert.Equal("facebook", pp.GetString("player_social"));
		Assert.Equal(login.currentUser.udid, pp.GetString("player_udid"));

		// Same device again: the prefs go up.
		pp.SetInt("lifecount_0", 4);
		Login(sys, "jo@mail.com", "pw", "fbname");
		string udid = login.currentUser.udid;
		// Each pref is stored under "playerprefs_" plus its encrypted key, and its value decrypts
		// to key, udid and value joined by underscores.
		Assert.Equal("lifecount_0_" + udid + "_4", login.DecryptString(acc.Fields["playerprefs_" + login.EncryptString("lifecount_0")]));
		Assert.Equal("tutorial_" + udid + "_False", login.DecryptString(acc.Fields["playerprefs_" + login.EncryptString("tutorial")]));
		Assert.Equal("token_" + udid + "_jo@mail.com", login.DecryptString(acc.Fields["token"]));
		Assert.Equal(udid, pp.GetString("player_udid"));
		NoErrors();
	}

	[Fact]
	public void NewAccountUploadsWhileErrorsSetLoginErrorOrDisconnect() {
		server.AddAccount("jo@mail.com", "pw", "Jo");
		SystemaScript sys = BootSystem();
		// An unknown email registers a new account with the given name and uploads its prefs right
		// away.
		Login(sys, "new@mail.com", "pw", "Neo");
		Assert.Equal("register", sys.loginScript.login_type);
		Assert.Equal("Neo", server.Accounts["new@mail.com"].Username);
		Assert.Contains("playerprefs_" + sys.loginScript.EncryptString("lifecount_0"), server.Accounts["new@mail.com"].Fields.Keys);
		Login(sys, "jo@mail.com", "wrong", "Jo");
		// A wrong password sets login_error to 2, keeps the connection and leaves the stored
		// player unchanged.
		Assert.Equal(2, sys.loginScript.login_error);
		Assert.False(sys.loginScript.login_ok);
		Assert.Equal("new@mail.com", sys.ppScript.GetString("player_email"));
		Assert.True(sys.network.isConnected);
		// Only a stopped server clears isConnected.
		server.Stop();
		Login(sys, "jo@mail.com", "pw", "Jo");
		Assert.False(sys.network.isConnected);
		Assert.False(sys.loginScript.login_ok);
	}

	[Fact]
	public void EncryptionRoundTripsWithTheWideBlock() {
		NetworkGalvalixLogin login = BootSystem().loginScript;
		foreach (string s in new[] { "", "a", "token_0123456789abcdef0123456789abcdef_x@y.it", "città è" }) {
			string enc = login.EncryptString(s);
			int n = Convert.FromBase64String(enc).Length;
			// Ciphertext is always a positive multiple of 32 bytes, even for the empty string and
			// for accented text.
			Assert.True(n > 0 && n % 32 == 0, s);
			Assert.Equal(s, login.DecryptString(enc));
		}
		// 40 one-byte characters pass 32, so they fill two blocks: 64 bytes.
		Assert.Equal(64, Convert.FromBase64String(login.EncryptString(new string('x', 40))).Length);
	}

	[Fact]
	public void AccountChangesReachServerAndLogoutBlanksUser() {
		GameServer.Account acc = server.AddAccount("jo@mail.com", "pw", "Jo");
		SystemaScript sys = BootSystem();
		NetworkGalvalixLogin login = sys.loginScript;
		SystemPlayerPrefs pp = sys.ppScript;
		Login(sys, "jo@mail.com", "pw", "Jo");
		Assert.True(Run(login, login.AjaxChangeUsername("Neo"), sys));
		Assert.True(login.changeUser_ok);
		Assert.Equal("Neo", acc.Username);
		Assert.Equal("Neo", pp.GetString("player_name"));
		Assert.True(Run(login, login.AjaxChangeAvatar("3"), sys));
		Assert.Equal("3", acc.Avatar);
		Assert.Equal("3", pp.GetString("player_avatar"));
		// The reminder mail is sent in the current language, so Italian is set first to check the
		// mail text.
		sys.langScript.SetLanguage("it");
		Assert.True(Run(login, login.RemindPassword("jo@mail.com"), sys));
		Assert.True(login.retrievePwd_ok);
		Assert.Equal(new[] { "La tua password", "Ecco la password del tuo account:" }, acc.Mails.Single());

		pp.SetInt("lifecount_0", 1);
		login.Logout();
		// Logout blanks the prefs back to their defaults, so lifecount_0 returns from 1 to 3, yet
		// the language survives.
		Assert.Equal(3, pp.GetInt("lifecount_0"));
		Assert.Equal("", pp.GetString("player_email"));
		Assert.Equal("", login.currentUser.email);
		Assert.Equal("", login.currentUser.username);
		Assert.Equal("it", pp.GetString("language", true));
		NoErrors();
	}

	[Fact]
	public void LanguageTranslatesSavesAndPicksFont() {
		SystemaScript sys = BootSystem();
		LanguageController lang = sys.langScript;
		Font en = new Font(), it = new Font();
		// Fonts are indexed by language: en first, it second.
		lang.fonts = new[] { en, it };
		Assert.Equal("en", lang.lang);
		Assert.Equal("Play", lang.Translate("play"));
		Assert.Same(en, lang.CurrentFont());
		Assert.Same(it, sys.ChangeLanguage("it"));
		Assert.Equal("Gioca", lang.Translate("play"));
		Assert.Equal("it", sys.ppScript.GetString("language", true));
		sys.ppScript.Blanker();
		Assert.Equal("it", sys.ppScript.GetString("language", true));
		Restart(EngineHost.PersistentDataPath);
		Assert.Equal("it", BootSystem().langScript.lang);
		// This run starts without a copied prefs file, so it behaves like a new install and
		// follows the system language.
		EngineHost.Reset();
		Scenes.Setup(server.Url);
		EngineHost.SystemLanguage = SystemLanguage.Italian;
		StartMenu();
		Assert.Equal("Gioca", Label("PlayLabel"));
		GameObject.Find("zSystem").GetComponent<SystemaScript>().ChangeLanguage("en");
		Restart(EngineHost.PersistentDataPath);
		// A saved language choice wins over an Italian system language on the next run.
		EngineHost.SystemLanguage = SystemLanguage.Italian;
		Assert.Equal("en", BootSystem().langScript.lang);
		NoErrors();
	}

	[Fact]
	public void BlankerResetsPrefsAndAddsNoLanguage() {
		SystemPlayerPrefs pp = BootSystem().ppScript;
		pp.SetInt("lifecount_0", 1);
		pp.SetString("extra", "x", true, true);
		pp.Blanker();
		// Blanker drops keys added with the extra flags and reseeds the defaults; it creates no
		// language key when none was set.
		Assert.False(pp.HasKey("language"));
		Assert.False(pp.HasKey("extra"));
		Assert.Equal(3, pp.GetInt("lifecount_0"));
		Assert.True(pp.GetBool("install"));
	}
}
