using UnityEngine;
using System.Collections;

/// <summary>
/// The game's own settings and the defaults of its checked prefs. SystemaScript copies the
/// settings and hands the tables to SystemPlayerPrefs, whose Blanker and CheckUpdatePlayerPref
/// seed them. Per-mode keys end with "_<mode>", one for each GameModeType; the start menu plays mode 0.
/// </summary>
public class CustomPlayerPrefs : MonoBehaviour {
	// Placeholders, not real ids.
	public int 		idGameGALVALIX	= 1;
	public string 	rateAppIDios	= "000000000";
	public string 	rateAppIDand	= "market://details?id=com.example.game";
	public string 	videoAdsAppIos	= "00000";
	public string 	videoAdsAppAnd	= "00001";
	public string 	videoAdsIDios	= "rewardedVideoZone";
	public string 	videoAdsIDand	= "rewardedVideoZone";
	public string	likedUsPageId	= "000000000000000";
	public string 	likedUsPageUrl	= "https://example.com/page";

	public Hashtable prefStrings() {
		Hashtable ppStrings = new Hashtable();
		foreach(int mode in System.Enum.GetValues(typeof(GameModeType)))
			ppStrings.Add("state_level_" + mode, string.Empty);
		// Level order of the fast mode, '/'-separated.
		ppStrings.Add("random_levels", "3/1/4/2/5");
		return ppStrings;
	}

	public Hashtable prefBools() {
		Hashtable ppBools = new Hashtable();
		ppBools.Add("tutorial", true);
		ppBools.Add("jerry_is_dead", false);
		ppBools.Add("noads", false);
		ppBools.Add("audio_music", true);
		ppBools.Add("audio_gameplay", true);
		ppBools.Add("audio_truck", true);
		ppBools.Add("audio_airpump", true);
		return ppBools;
	}

	public Hashtable prefInts() {
		Hashtable ppInts = new Hashtable();
		ppInts.Add("game_mode", (int)GameModeType.single);
		foreach(int mode in System.Enum.GetValues(typeof(GameModeType))) {
			ppInts.Add("lifecount_" + mode, 3);
			ppInts.Add("current_level_" + mode, 1);
			ppInts.Add("difficulty_" + mode, 1);
			ppInts.Add("final_score_" + mode, 0);
			ppInts.Add("total_stars_" + mode, 0);
			ppInts.Add("num_road_objects_used_" + mode, 0);
		}
		ppInts.Add("num_vecchie", 0);
		ppInts.Add("num_lavori", 0);
		return ppInts;
	}

	public Hashtable prefFloats() {
		Hashtable ppFloats = new Hashtable();
		foreach(int mode in System.Enum.GetValues(typeof(GameModeType)))
			ppFloats.Add("total_time_played_" + mode, 0f);
		return ppFloats;
	}

	public Hashtable prefAchievements() {
		return new Hashtable();
	}

	public Hashtable prefAchievementsCounters() {
		return new Hashtable();
	}
}
