/*
 * Wraps PreviewLabs.PlayerPrefs, aliased to the PlayerPrefs name. The typed getters and setters
 * refuse keys that do not exist yet unless nocontrol is passed; they log an error and return a
 * fallback value instead. Keys are created by Blanker, which wipes storage and reseeds every
 * default, or by CheckUpdatePlayerPref, which adds only missing defaults. Defaults come from
 * sysPrefStrings and the public key-to-value tables, which must be filled before either method
 * runs. Storage is flushed after each set by default, and on application pause and quit.
 */
using UnityEngine;
using System.Collections;
using PreviewLabs;
using System;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class SystemPlayerPrefs : MonoBehaviour {

	#region Initialization
	[HideInInspector]
	public int game;
	/// <summary>
	/// Key-to-default tables. Values pass through ToString and then a parse or Convert.ToBoolean,
	/// so an entry may hold either the typed value or its text.
	/// </summary>
	public Hashtable ppStrings;
	public Hashtable ppBools;
	public Hashtable ppInts;
	public Hashtable ppFloats;
	public Hashtable ppAchievements;
	public Hashtable ppAchievementsCounts;
	#endregion

	#region Hashtable Constructor
	/// <summary>
	/// Builds a new table on each call; the local ppStrings hides the field of the same name.
	/// </summary>
	public Hashtable sysPrefStrings() {
		Hashtable ppStrings = new Hashtable();
		ppStrings.Add("player_email", string.Empty);
		ppStrings.Add("player_name", string.Empty);
		ppStrings.Add("player_password", string.Empty);
		ppStrings.Add("player_udid", string.Empty);
		ppStrings.Add("player_social", "inApp");
		ppStrings.Add("player_avatar", "0");
		return ppStrings;
	}
	#endregion

	#region Get / Set Manager
	/// <summary>
	/// The existence check catches misspelt keys; pass nocontrol true to create a new key. Pass
	/// flush false to batch several writes, then call Flush.
	/// </summary>
	public void SetString(string name, string value, bool flush = true, bool nocontrol = false) {
		if (!nocontrol) {
			if (!HasKey(name)) {
				Debug.LogError("Non esiste la chiave: "+name);
				return;
			}
		}
		PlayerPrefs.SetString(name, value);
		if (flush) PlayerPrefs.Flush();
	}

	public void SetInt(string name, int value, bool flush = true, bool nocontrol = false) {
		if (!nocontrol) {
			if (!HasKey(name)) {
				Debug.LogError("Non esiste la chiave: "+name);
				return;
			}
		}
		PlayerPrefs.SetInt(name, value);
		if (flush) PlayerPrefs.Flush();
	}

	public void SetFloat(string name, float value, bool flush = true, bool nocontrol = false) {
		if (!nocontrol) {
			if (!HasKey(name)) {
				Debug.LogError("Non esiste la chiave: "+name);
				return;
			}
		}
		PlayerPrefs.SetFloat(name, value);
		if (flush) PlayerPrefs.Flush();
	}

	public void SetBool(string name, bool value, bool flush = true, bool nocontrol = false) {
		if (!nocontrol) {
			if (!HasKey(name)) {
				Debug.LogError("Non esiste la chiave: "+name);
				return;
			}
		}
		PlayerPrefs.SetBool(name, value);
		if (flush) PlayerPrefs.Flush();
	}

	public string GetString(string name, bool nocontrol = false) {
		if (!nocontrol) {
			if (!HasKey(name)) {
				Debug.LogError("Non esiste la chiave: "+name);
				// Sentinel text returned for a missing key, distinct from a stored empty string.
				return "!ERROR!";
			}
		}
		return PlayerPrefs.GetString(name);
	}

	public int GetInt(string name, bool nocontrol = false) {
		if (!nocontrol) {
			if (!HasKey(name)) {
				Debug.LogError("Non esiste la chiave: "+name);
				return 0;
			}
		}
		return PlayerPrefs.GetInt(name);
	}

	public float GetFloat(string name, bool nocontrol = false) {
		if (!nocontrol) {
			if (!HasKey(name)) {
				Debug.LogError("Non esiste la chiave: "+name);
				return 0.0F;
			}
		}
		return PlayerPrefs.GetFloat(name);
	}

	public bool GetBool(string name, bool nocontrol = false) {
		if (!nocontrol) {
			if (!HasKey(name)) {
				Debug.LogError("Non esiste la chiave: "+name);
				// A missing key and a stored false both return false; only the log tells them
				// apart.
				return false;
			}
		}
		return PlayerPrefs.GetBool(name);
	}

	public bool HasKey(string name) {
		return PlayerPrefs.HasKey(name);
	}
	#endregion

	#region Utility Management
	public void Blanker() {
		// The language is read before DeleteAll and written back afterwards, so a reset keeps it.
		string language = string.Empty;
		
		if (HasKey("language"))
			language = PlayerPrefs.GetString("language");
		
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetBool("install", true);
		
		if (language != string.Empty) PlayerPrefs.SetString("language", language);
		
		foreach (DictionaryEntry de in sysPrefStrings())
			PlayerPrefs.SetString(de.Key.ToString(), de.Value.ToString());
		foreach (DictionaryEntry de in ppBools)
			PlayerPrefs.SetBool(de.Key.ToString(), Convert.ToBoolean(de.Value));
		// Runs after the sysPrefStrings loop, so a key found in both tables takes the ppStrings
		// value.
		foreach (DictionaryEntry de in ppStrings)
			PlayerPrefs.SetString(de.Key.ToString(), de.Value.ToString());
		foreach (DictionaryEntry de in ppInts)
			PlayerPrefs.SetInt(de.Key.ToString(), int.Parse(de.Value.ToString()));
		foreach (DictionaryEntry de in ppFloats)
			PlayerPrefs.SetFloat(de.Key.ToString(), float.Parse(de.Value.ToString()));
		foreach (DictionaryEntry de in ppAchievements)
			PlayerPrefs.SetBool(de.Key.ToString(), Convert.ToBoolean(de.Value));
		foreach (DictionaryEntry de in ppAchievementsCounts)
			PlayerPrefs.SetInt(de.Key.ToString(), int.Parse(de.Value.ToString()));
		
		PlayerPrefs.Flush();
	}
	
	/// <summary>
	/// Adds only absent keys and never overwrites, so stored values survive while new keys added to
	/// the tables are created for existing data.
	/// </summary>
	public void CheckUpdatePlayerPref() {
		foreach (DictionaryEntry de in sysPrefStrings()) {
			if (!PlayerPrefs.HasKey(de.Key.ToString()))
				PlayerPrefs.SetString(de.Key.ToString(), de.Value.ToString());
		}
		foreach (DictionaryEntry de in ppBools) {
			if (!PlayerPrefs.HasKey(de.Key.ToString()))
				PlayerPrefs.SetBool(de.Key.ToString(), Convert.ToBoolean(de.Value));
		}
		foreach (DictionaryEntry de in ppStrings) {
			if (!PlayerPrefs.HasKey(de.Key.ToString()))
				PlayerPrefs.SetString(de.Key.ToString(), de.Value.ToString());
		}
		foreach (DictionaryEntry de in ppInts) {
			if (!PlayerPrefs.HasKey(de.Key.ToString()))
				PlayerPrefs.SetInt(de.Key.ToString(), int.Parse(de.Value.ToString()));
		}
		foreach (DictionaryEntry de in ppFloats) {
			if (!PlayerPrefs.HasKey(de.Key.ToString()))
				PlayerPrefs.SetFloat(de.Key.ToString(), float.Parse(de.Value.ToString()));
		}
		foreach (DictionaryEntry de in ppAchievements) {
			if (!PlayerPrefs.HasKey(de.Key.ToString()))
				PlayerPrefs.SetBool(de.Key.ToString(), Convert.ToBoolean(de.Value));
		}
		foreach (DictionaryEntry de in ppAchievementsCounts) {
			if (!PlayerPrefs.HasKey(de.Key.ToString()))
				PlayerPrefs.SetInt(de.Key.ToString(), int.Parse(de.Value.ToString()));
		}
		
		PlayerPrefs.Flush();
	}

	public void Flush() {
		PlayerPrefs.Flush();
	}
	#endregion

	#region Flush Event
	/// <summary>
	/// Flushes on pause and on quit, so writes made with flush false are also written out.
	/// </summary>
	private void OnApplicationPause() {
		PlayerPrefs.Flush();
	}

	private void OnApplicationQuit() {
		PlayerPrefs.Flush();
	}
	#endregion
}
