/*
 * Holds the game's English and Italian texts and keeps track of the current language. Awake builds
 * one table per language code, then restores the saved code from the SystemPlayerPrefs on the same
 * object. If that code has no table, Awake falls back to Italian or English according to the
 * system language. Translate looks a key up in the current table, SetLanguage switches the code
 * and saves it, and CurrentFont picks the font at the code's position in langs.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Texts of the game in each language. lang is the current code, named like the flag sprites
/// of the settings panel; it is kept in the "language" pref, which Blanker preserves.
/// </summary>
public class LanguageController : MonoBehaviour {
	public string lang;
	// One font per language, in the order of langs.
	public Font[] fonts;

	string[] langs = { "en", "it" };
	Hashtable texts;
	SystemPlayerPrefs ppScript;

	void Awake() {
		// Needs a SystemPlayerPrefs on this same object, as Scenes sets up on the Network object.
		ppScript = GetComponent<SystemPlayerPrefs>();
		texts = new Hashtable();
		texts.Add("en", textsEn());
		texts.Add("it", textsIt());
		// The saved language first, else the system's.
		lang = ppScript.GetString("language", true);
		// Any code without a table, such as "fr", is replaced by "it" on an Italian system and by
		// "en" on any other.
		if (!texts.ContainsKey(lang))
			lang = Application.systemLanguage == SystemLanguage.Italian ? "it" : "en";
	}

	Hashtable textsEn() {
		Hashtable t = new Hashtable();
		t.Add("new_game", "New game");
		t.Add("more_games", "More games");
		t.Add("continue", "Continue");
		t.Add("easy", "Easy");
		t.Add("normal", "Normal");
		t.Add("hard", "Hard");
		t.Add("play", "Play");
		t.Add("tutorial", "Tutorial");
		t.Add("settings", "Settings");
		t.Add("credits", "Credits");
		t.Add("popup_alert", "Warning");
		t.Add("store", "Store");
		t.Add("popup_already_playing", "A game is already in progress. Start a new one and lose it?");
		t.Add("popup_no_connection", "No connection. Please try again later.");
		t.Add("challenge_present_type_0", "You already have a single challenge in progress.");
		t.Add("challenge_present_type_1", "You already have a super challenge in progress.");
		t.Add("challenge_present_type_2", "You already have a fast challenge in progress.");
		t.Add("passemailtitle", "Your password");
		t.Add("passemailtext", "Here is the password of your account:");
		return t;
	}

	Hashtable textsIt() {
		Hashtable t = new Hashtable();
		t.Add("new_game", "Nuova partita");
		t.Add("more_games", "Altri giochi");
		t.Add("continue", "Continua");
		t.Add("easy", "Facile");
		t.Add("normal", "Normale");
		t.Add("hard", "Difficile");
		t.Add("play", "Gioca");
		t.Add("tutorial", "Tutorial");
		t.Add("settings", "Impostazioni");
		t.Add("credits", "Crediti");
		t.Add("popup_alert", "Attenzione");
		t.Add("store", "Negozio");
		t.Add("popup_already_playing", "C'è già una partita in corso. Vuoi iniziarne una nuova e perderla?");
		t.Add("popup_no_connection", "Nessuna connessione. Riprova più tardi.");
		t.Add("challenge_present_type_0", "Hai già una sfida singola in corso.");
		t.Add("challenge_present_type_1", "Hai già una sfida super in corso.");
		t.Add("challenge_present_type_2", "Hai già una sfida veloce in corso.");
		t.Add("passemailtitle", "La tua password");
		t.Add("passemailtext", "Ecco la password del tuo account:");
		return t;
	}

	public void SetLanguage(string newLang) {
		lang = newLang;
		// The same "language" pref that Awake reads back on the next start.
		ppScript.SetString("language", newLang, true, true);
	}

	public string Translate(string key) {
		// SetLanguage stores any code without checking it, so this needs lang to be "en" or "it".
		// A key that is missing from the table gives null.
		return (string)((Hashtable)texts[lang])[key];
	}

	public Font CurrentFont() {
		int i = Array.IndexOf(langs, lang);
		// Gives null when lang is not in langs or fonts has no entry at its index. For example,
		// "it" is index 1, so a one-font array gives null for Italian.
		return i >= 0 && i < fonts.Length ? fonts[i] : null;
	}
}
