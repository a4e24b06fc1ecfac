using UnityEngine;

/// <summary>
/// On/off value of each audio channel, kept in the prefs as "audio_" + lower-case channel name;
/// a channel is applied by muting or unmuting the MasterAudio group of the same name, the music channel
/// by muting or unmuting MusicContro's leads.
/// </summary>
public class Audio {
	public enum Name { Music, Gameplay, Truck, AirPump }
	private bool[] values = new bool[4];
	private SystemPlayerPrefs ppScript;

	public Audio() {
		ppScript = GameObject.Find("zSystem").GetComponent<SystemaScript>().ppScript;
		for(int i = 0; i < values.Length; i++)
			values[i] = ppScript.GetBool(Key(i), false);
	}

	private static string Key(int type) {
		return "audio_" + ((Name)type).ToString().ToLower();
	}

	/// <summary>
	/// With init the stored value is applied as it is, otherwise it is flipped first.
	/// </summary>
	public void ChangeAudio(int type, bool init) {
		if(!init)
			values[type] = !values[type];
		string[] groups = type == AudioType.MUSIC ? MusicContro.Leads : new string[] { ((Name)type).ToString() };
		foreach(string group in groups) {
			if(values[type])
				MasterAudio.UnmuteGroup(group);
			else
				MasterAudio.MuteGroup(group);
		}
	}

	public bool GetAudioValue(int type) {
		return values[type];
	}

	public void SaveAudioValues() {
		for(int i = 0; i < values.Length; i++)
			ppScript.SetBool(Key(i), values[i], i == values.Length - 1, false);
	}
}
