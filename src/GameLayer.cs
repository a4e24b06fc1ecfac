/*
 * Reads the game mode from stored preferences once, at construction, and applies it everywhere
 * else. Preference reads and writes through the Layer methods get a "_mode" suffix unless generic
 * is set, which keeps each mode's values apart. In fast mode the next level comes from a stored
 * slash-separated list instead of a simple increment.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameLayer {

	/// <summary>
	/// Read once from "game_mode"; a later change to that stored value is not seen by this
	/// instance.
	/// </summary>
	private int _gameMode;
    private SystemaScript systemaScript;

	/// <summary>
	/// Built only in fast mode; the other modes never use it.
	/// </summary>
	private List<int> randomLevels;

	public GameLayer(SystemaScript systemaScriptRef) {
		systemaScript = systemaScriptRef;
		_gameMode = systemaScript.ppScript.GetInt("game_mode");

		if (_gameMode == (int)GameModeType.fast) {
			CreateRandomLevelsList();
		}

		//0 = modalità SINGOLO
		//1 = modalità SUPER
		//2 = modalità VELOCE
	}

	void CreateRandomLevelsList() {
		randomLevels = new List<int>();
		// The stored value must be integers separated by '/', such as "4/2/7". int.Parse throws on
		// an empty or non-numeric segment.
		string[] levels = systemaScript.ppScript.GetString("random_levels").Split('/');
		foreach(string lvl in levels) {
			randomLevels.Add(int.Parse(lvl));
		}
	}

	/// <summary>
	/// Single and super modes return currentLevel + 1. With the fast list 4/2/7, level 2 returns 7,
	/// while level 7 (the last) or a level not in the list returns -1, as does any other mode.
	/// </summary>
	public int GetNextLevel(int currentLevel) {
		switch((GameModeType) _gameMode) {
			case GameModeType.single: currentLevel += 1; return currentLevel;
			case GameModeType.super: currentLevel += 1; return currentLevel;
			case GameModeType.fast: 
				for (int i = 0; i < randomLevels.Count; i++) {
					if (randomLevels[i] == currentLevel) {
						if (i < (randomLevels.Count - 1)) {
							return randomLevels[i+1];
						}
					}
				}
			break;
		}
		return -1;
	}

	public int GameMode {
		get {
			return _gameMode;
		}
	}

	/// <summary>
	/// Every mode, and any other value, returns 1.
	/// </summary>
	public int AddLife() {
		switch((GameModeType) _gameMode) {
			case GameModeType.single: return 1;
			case GameModeType.super: return 1;
			case GameModeType.fast: return 1;
		}
		return 1;
	}

	/// <summary>
	/// With name "score", mode 2 and generic false, the key is "score_2"; with generic true it is
	/// just "score".
	/// </summary>
	public string LayerGetString(string name, bool generic, bool nocontrol=false) {
		string keyToSearch = generic ? name : name + "_" + _gameMode;
		return systemaScript.ppScript.GetString(keyToSearch, nocontrol);
	}
	public int LayerGetInt(string name, bool generic, bool nocontrol=false) {
		string keyToSearch = generic ? name : name + "_" + _gameMode;
		return systemaScript.ppScript.GetInt(keyToSearch, nocontrol);
	}
	public bool LayerGetBool(string name, bool generic, bool nocontrol=false) {
		string keyToSearch = generic ? name : name + "_" + _gameMode;
		return systemaScript.ppScript.GetBool(keyToSearch, nocontrol);
	}
	public float LayerGetFloat(string name, bool generic, bool nocontrol=false) {
		string keyToSearch = generic ? name : name + "_" + _gameMode;
		return systemaScript.ppScript.GetFloat(keyToSearch, nocontrol);
	}

	public void LayerSetString(string name, string value, bool generic, bool flush=true, bool nocontrol=false) {
		string keyToSearch = generic ? name : name + "_" + _gameMode;
		systemaScript.ppScript.SetString(keyToSearch, value, flush, nocontrol);
	}
	public void LayerSetInt(string name, int value, bool generic, bool flush=true, bool nocontrol=false) {
		string keyToSearch = generic ? name : name + "_" + _gameMode;
		systemaScript.ppScript.SetInt(keyToSearch, value, flush, nocontrol);
	}
	public void LayerSetBool(string name, bool value, bool generic, bool flush=true, bool nocontrol=false) {
		string keyToSearch = generic ? name : name + "_" + _gameMode;
		systemaScript.ppScript.SetBool(keyToSearch, value, flush, nocontrol);
	}
	public void LayerSetFloat(string name, float value, bool generic, bool flush=true, bool nocontrol=false) {
		string keyToSearch = generic ? name : name + "_" + _gameMode;
		systemaScript.ppScript.SetFloat(keyToSearch, value, flush, nocontrol);
	}
}
