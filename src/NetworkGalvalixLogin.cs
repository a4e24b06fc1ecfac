/*
 * Handles account login and player-preference sync against a web service, using sibling components
 * for connectivity, preference storage and translations. Awake caches those components and loads
 * any stored account into currentUser. The coroutines then post forms built by FormMaker, which
 * always carries the current user's fields plus an encrypted token, and they treat a reply as
 * successful only when its "status" is "ok". Login chooses whether to pull server-side preferences
 * through DownloadPlayerPrefs or push local ones through UploadPlayerPrefs, then persists the
 * account fields. Each coroutine raises and clears network.isLoading and reports its outcome
 * through public flags such as login_ok, login_error, changeUser_ok and retrievePwd_ok.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public class NetworkGalvalixLogin : MonoBehaviour
{
	/// <summary>
	/// Fetched in Awake; every other method assumes these components sit on the same game object.
	/// </summary>
	private NetworkGalvalixBased network;
    SystemPlayerPrefs ppScript;
	LanguageController langScript;
	[HideInInspector] public int game;
	public string login_user;
	public string login_type;
	public bool login_ok;
	/// <summary>
	/// -1 means no server-reported error; Login resets it at the start and sets it from the reply's
	/// "error" field on a non-ok status.
	/// </summary>
	public int login_error = -1;
	public bool changeUser_ok;
	public bool retrievePwd_ok;

	/// <summary>
	/// Holds the account fields that FormMaker sends with every request and that Login persists
	/// after a successful reply.
	/// </summary>
	public CurrentUser currentUser;
	[System.Serializable]
	public class CurrentUser
	{
		public string email;
		public string username;
		public string password;
		public string udid;
		public string avatar;
        public Texture avatarTexture;
		public string social = string.Empty;
	}
	/// <summary>
	/// Read as UTF-8 bytes for the key and IV of EncryptString and DecryptString. With BlockSize
	/// 256 the IV must yield exactly 32 bytes, and the key must yield 16, 24 or 32 bytes.
	/// </summary>
	string aKey = "REPLACE_WITH_32_CHARACTER_KEY___";
	string aiv = "REPLACE_WITH_32_CHARACTER_IV____";

	public bool debug = true;
	/// <summary>
	/// Every endpoint path is appended to this, so it needs its trailing slash, as in daUrl +
	/// "web/newlogin".
	/// </summary>
	public string daUrl = "https://api.example/";
    
    void Awake()
    {
        network = GetComponent<NetworkGalvalixBased>();
		langScript = GetComponent<LanguageController>();
        ppScript = GetComponent<SystemPlayerPrefs>();

        // Only a non-empty stored email loads the saved account; otherwise currentUser keeps its
        // serialized values and udid is not generated here.
        if(ppScript.HasKey("player_email") && ppScript.GetString("player_email", false).Length > 0)
        {
			BlankUser();
        }
    }

	/// <summary>
	/// The array order must match what SetCurrentUser reads: email, name, password, social, avatar.
	/// </summary>
	public void BlankUser()
	{
		string[] info = { ppScript.GetString("player_email", false), ppScript.GetString("player_name", false), ppScript.GetString("player_password", false), ppScript.GetString("player_social", false), ppScript.GetString("player_avatar", false) };
		
		SetCurrentUser(info);
	}

	/// <summary>
	/// Expects at least five entries; a shorter array throws IndexOutOfRangeException. Every call
	/// replaces udid with a fresh Guid, so each reload gets a new device id, and the token
	/// FormMaker builds changes with it.
	/// </summary>
	public void SetCurrentUser(string[] info)
	{
		currentUser.email = info[0];
		currentUser.username = info[1];
		currentUser.password = info[2];
		currentUser.social = info[3];
		currentUser.avatar = info[4];
		currentUser.udid = Guid.NewGuid().ToString();
	}

	public IEnumerator Login()
    {
		// Waits for the connectivity check so that isConnected reflects the current state before
		// any request is made.
		yield return StartCoroutine(network.CheckConnection());
		
		if(!network.isConnected)
		{
			network.isLoading = false;
			yield break;
		}

		network.isLoading = true;
        login_error = -1;
		var url = daUrl + "web/newlogin";
		var sync = FormMaker();			
		WWW syncload = new WWW (url, sync);
		yield return syncload;
		
		// A transport failure marks the network as disconnected instead of setting login_error, so
		// callers can tell network problems from rejected credentials by reading isConnected.
		if (syncload != null && string.IsNullOrEmpty(syncload.error))
		{
			var ajaxsync = JSON.Parse(syncload.text);
            // SimpleJSON's ToString keeps the quotes around string values, hence the comparison
            // with "\"ok\"" and the quote stripping on msg, user and msg2 below.
            if (ajaxsync["status"].ToString() == "\"ok\"")
            {
                if (debug) Debug.Log(ajaxsync.ToString());
				login_ok = true;
				login_type = ajaxsync["msg"].ToString().Replace("\"", string.Empty);
				login_user = ajaxsync["user"].ToString().Replace("\"", string.Empty);
                currentUser.username = ajaxsync["msg2"].ToString().Replace("\"", string.Empty);

				// Pulls server data only for a "login" reply on a device with no stored email; any
				// other case pushes local preferences instead. Example: a fresh install with
				// login_type "login" downloads, while the same reply with a stored email uploads.
				if(ppScript.GetString("player_email", false) == string.Empty && login_type == "login")
                {
                    yield return StartCoroutine(DownloadPlayerPrefs());
                }
                else
                {
                    yield return StartCoroutine(UploadPlayerPrefs());
                }

				// Written after the sync, so these account fields win over any same-named keys the
				// download may have set.
				ppScript.SetString("player_name", currentUser.username, false, false);
				ppScript.SetString("player_email", currentUser.email, false, false);
				ppScript.SetString("player_password", currentUser.password, false, false);
				ppScript.SetString("player_udid", currentUser.udid, false, false);
				ppScript.SetString("player_social", currentUser.social, false, false);
				ppScript.SetString("player_avatar", currentUser.avatar, true, false);
            }
            else
            {
                if (debug) Debug.Log((string)ajaxsync["status"] + " : " + (string)ajaxsync["error"] + ":");
				// int.Parse expects the reply's error to be numeric text.
				login_error = int.Parse(ajaxsync["error"]);
				login_ok = false;
            }
		}
		else
        {
			network.isConnected = false;
		}
		network.isLoading = false;
	}

    /// <summary>
    /// Sends the identity form and applies each returned pair only when its key already exists in a
    /// local preference table, so unknown keys are ignored. The first matching table sets the type,
    /// checked in the order bools, strings, floats, ints, achievement counts. Convert.ToBoolean,
    /// float.Parse and int.Parse throw on malformed text. After a request error nothing is changed.
    /// </summary>
    public IEnumerator DownloadPlayerPrefs()
    {
        //Download
        var url = daUrl + "web/syncdownload";
        var syncedown = FormMaker();
        WWW syncloadedown = new WWW(url, syncedown);
        yield return syncloadedown;
        if (!string.IsNullOrEmpty(syncloadedown.error)) yield break;
        var ajaxsync = JSON.Parse(syncloadedown.text);
        if (debug) Debug.LogWarning("PP Downloaded! " + (string)ajaxsync);

        for(int i = 0; i < ajaxsync["playerprefs"].Count; i++)
        {
			// Trim removes the quotes that SimpleJSON's ToString adds around string values.
			string key = ajaxsync["playerprefs"][i]["key"].ToString().Trim(new char[] {'"'});
			string val = ajaxsync["playerprefs"][i]["value"].ToString().Trim(new char[] {'"'});

            if (ppScript.ppBools.ContainsKey(key))
            {
				ppScript.SetBool(key, Convert.ToBoolean(val), false, false);
            }
			else if(ppScript.ppStrings.ContainsKey(key))
            {
				ppScript.SetString(key, val, false, false);
            }
			else if(ppScript.ppFloats.ContainsKey(key))
            {
				ppScript.SetFloat(key, float.Parse(val), false, false);
            }
			else if (ppScript.ppInts.ContainsKey(key))
			{
				ppScript.SetInt(key, int.Parse(val), false, false);
			}
			else if (ppScript.ppAchievementsCounts.ContainsKey(key))
			{
				ppScript.SetInt(key, int.Parse(val), false, false);
			}
        }

		for(int i = 0; i < ajaxsync["achievements"].Count; i++)
		{
			string key = ajaxsync["achievements"][i]["key"].ToString().Trim(new char[] {'"'});
			string val = ajaxsync["achievements"][i]["value"].ToString().Trim(new char[] {'"'});
			
			if(ppScript.ppAchievements.ContainsKey(key))
            {
				ppScript.SetBool(key, Convert.ToBoolean(val), false, false);
			}
		}
    }

    /// <summary>
    /// Adds one field per local preference. Its name is a prefix plus the encrypted key, and its
    /// value encrypts the key, udid and current value joined by underscores. Example: int key
    /// "coins" holding 5 with udid U sends EncryptString("coins_U_5") under "playerprefs_" +
    /// EncryptString("coins"). Achievements use the "achievement_" prefix, while achievement counts
    /// share "playerprefs_".
    /// </summary>
    public IEnumerator UploadPlayerPrefs()
    {
        var url = daUrl + "web/newsync";
        var synced = FormMaker();

        foreach (System.Collections.DictionaryEntry pp in ppScript.ppStrings)
        {
			// The key and IV are fixed, so the same key always encrypts to the same field name.
			synced.AddField("playerprefs_" + EncryptString(pp.Key.ToString()), EncryptString(pp.Key + "_" + currentUser.udid + "_" + ppScript.GetString(pp.Key.ToString(), false)));
        }

        foreach (System.Collections.DictionaryEntry pp in ppScript.ppInts)
        {
			synced.AddField("playerprefs_" + EncryptString(pp.Key.ToString()), EncryptString(pp.Key + "_" + currentUser.udid + "_" + ppScript.GetInt(pp.Key.ToString(), false)));
        }

        foreach (System.Collections.DictionaryEntry pp in ppScript.ppFloats)
        {
			synced.AddField("playerprefs_" + EncryptString(pp.Key.ToString()), EncryptString(pp.Key + "_" + currentUser.udid + "_" + ppScript.GetFloat(pp.Key.ToString(), false)));
        }

        foreach (System.Collections.DictionaryEntry pp in ppScript.ppBools)
        {
			synced.AddField("playerprefs_" + EncryptString(pp.Key.ToString()), EncryptString(pp.Key + "_" + currentUser.udid + "_" + ppScript.GetBool(pp.Key.ToString(), false)));
        }

		foreach (System.Collections.DictionaryEntry pp in ppScript.ppAchievements)
		{
			synced.AddField("achievement_" + EncryptString(pp.Key.ToString()), EncryptString(pp.Key + "_" + currentUser.udid + "_" + ppScript.GetString(pp.Key.ToString(), false)));
		}

		foreach (System.Collections.DictionaryEntry pp in ppScript.ppAchievementsCounts)
		{
			synced.AddField("playerprefs_" + EncryptString(pp.Key.ToString()), EncryptString(pp.Key + "_" + currentUser.udid + "_" + ppScript.GetInt(pp.Key.ToString(), false)));
		}

        WWW syncloaded = new WWW (url, synced);
        yield return syncloaded;

        // The reply is read only when debug is on.
        if (debug)
        {
            var ajaxsync = JSON.Parse(syncloaded.text);
            Debug.LogWarning("PP uploadaed! " + (string)ajaxsync);
        }
    }

	/// <summary>
	/// Clears the stored preferences through Blanker, then reloads currentUser from the store,
	/// which also issues a new udid.
	/// </summary>
	public void Logout()
	{
		ppScript.Blanker();
		BlankUser();
	}

	/// <summary>
	/// Sets the new name first so that FormMaker's own "name" field already carries it alongside
	/// the explicit one. The old name is restored unless the server answers ok, and the new name is
	/// persisted only on ok.
	/// </summary>
	public IEnumerator AjaxChangeUsername(string newUsername)
    {
        changeUser_ok = false;
        network.isLoading = true;
        string oldUsername = currentUser.username;
        currentUser.username = newUsername;

        WWWForm form = FormMaker();
        form.AddField("name",newUsername);
        WWW syncload = new WWW(daUrl + "web/changeusername", form);
        yield return syncload;

        if (syncload != null && string.IsNullOrEmpty(syncload.error))
        {
            var ajaxsync = JSON.Parse(syncload.text);
            if(ajaxsync["status"].ToString() == "\"ok\"")
            {
                ppScript.SetString("player_name", newUsername, true, false);
                changeUser_ok = true;
            }
            if (debug) Debug.Log(ajaxsync["status"]);
        }
        if (!changeUser_ok) currentUser.username = oldUsername;
        network.isLoading = false;
    }

	/// <summary>
	/// Sets the avatar first so that FormMaker's "avatar" field matches. It is persisted only on an
	/// ok reply, while currentUser keeps the new value either way.
	/// </summary>
	public IEnumerator AjaxChangeAvatar(string newAvatar)
	{
		network.isLoading = true;
		currentUser.avatar = newAvatar;
		
		WWWForm form = FormMaker();
		form.AddField("avatar",newAvatar);
		var url = daUrl + "web/changeavatar";
		WWW download = new WWW (url, form);
		yield return download;

		if (download != null && string.IsNullOrEmpty(download.error))
		{
			var ajaxsync = JSON.Parse(download.text);

			if(ajaxsync["status"].ToString() == "\"ok\"")
			{
				ppScript.SetString("player_avatar", newAvatar, true, false);
			}
			
			if (debug) Debug.Log(ajaxsync["status"]);
		}
		Debug.Log("CHECKARE QUESTO!");
		network.isLoading = false;
	}
    
	/// <summary>
	/// Builds a bare form instead of using FormMaker, so only the email and the translated mail
	/// title and text are sent, with no identity fields or token.
	/// </summary>
	public IEnumerator RemindPassword(string email)
    {
		retrievePwd_ok = false;
        network.isLoading = true;

        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("title", langScript.Translate("passemailtitle"));
        form.AddField("text", langScript.Translate("passemailtext"));
        WWW syncload = new WWW(daUrl + "web/forgotpassword", form);
        yield return syncload;

        if (syncload != null && string.IsNullOrEmpty(syncload.error))
        {
            var ajaxsync = JSON.Parse(syncload.text);
            if(ajaxsync["status"].ToString() == "\"ok\"")
            {
                retrievePwd_ok = true;
            }
            if (debug) Debug.Log(ajaxsync["status"]);
        }
        network.isLoading = false;
    }

    /// <summary>
    /// Callers add their endpoint-specific fields after this. The token encrypts "token_" + udid +
    /// "_" + email, so it changes whenever udid is regenerated.
    /// </summary>
    public WWWForm FormMaker()
    {
		WWWForm form = new WWWForm ();
		form.AddField ("name", currentUser.username);
		form.AddField("email", currentUser.email);
		form.AddField("password", currentUser.password);
		form.AddField("udid", currentUser.udid);
		form.AddField("game", game);
		form.AddField("social", currentUser.social);
		form.AddField("avatar", currentUser.avatar);
		string token = EncryptString ("token_" + currentUser.udid + "_" + currentUser.email);
		form.AddField ("token", token);
        return form;
    }

    /// <summary>
    /// Uses Rijndael in CBC mode with 256-bit blocks and a fixed key and IV, so equal inputs always
    /// give equal Base64 outputs. The StreamWriter writes the text as UTF-8. The method returns
    /// null when a CryptographicException occurs.
    /// </summary>
    public string EncryptString(string message)
    {
        byte[] Key = Encoding.UTF8.GetBytes(aKey);
        byte[] IV = Encoding.UTF8.GetBytes(aiv);
        string outString = null;
        RijndaelManaged rijAlg = new RijndaelManaged();
        rijAlg.BlockSize = 256;
        rijAlg.Key = Key;
        rijAlg.IV = IV;
        rijAlg.Mode = CipherMode.CBC;

        try
        {
            MemoryStream msEncrypt = new MemoryStream();
            using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, rijAlg.CreateEncryptor(Key, IV), CryptoStreamMode.Write))
            {
                using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                {
                    swEncrypt.Write(message);
                    // Closing the writer also closes the CryptoStream, which writes the final
                    // padded block; calling ToArray before that point would miss it.
                    swEncrypt.Close();
                }
                csEncrypt.Close();
            }
            byte[] bytes = msEncrypt.ToArray();
            outString = Convert.ToBase64String(bytes);
            msEncrypt.Close();
        }
        catch (CryptographicException e)
        {
            Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
            return null;
        }
        finally
        {
            rijAlg.Clear();
        }
        return (outString);
    }

    /// <summary>
    /// Reverses EncryptString with the same settings. It Base64-decodes the input, and
    /// FlushFinalBlock strips the padding before the bytes are read back as UTF-8 text. Invalid
    /// Base64 throws FormatException, and nothing here catches decryption errors, so they propagate
    /// to the caller.
    /// </summary>
    public string DecryptString(string message)
    {
        byte[] Key = Encoding.UTF8.GetBytes(aKey);
        byte[] IV = Encoding.UTF8.GetBytes(aiv);
        string outString = null;
        RijndaelManaged rijAlg = new RijndaelManaged();
        rijAlg.BlockSize = 256;
        rijAlg.Key = Key;
        rijAlg.IV = IV;
        rijAlg.Mode = CipherMode.CBC;
        byte[] bytes = Convert.FromBase64String(message);

        using (MemoryStream msDecrypt = new MemoryStream())
        {
            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, rijAlg.CreateDecryptor(), CryptoStreamMode.Write))
            {
                csDecrypt.Write(bytes, 0, bytes.Length);
                csDecrypt.FlushFinalBlock();
                outString = Encoding.UTF8.GetString(msDecrypt.ToArray());
                csDecrypt.Close();
            }
            msDecrypt.Close();
        }

        return (outString);
    }
}
