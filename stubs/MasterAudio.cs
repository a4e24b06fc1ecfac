// Stand-in for the MasterAudio plug-in: records the events, sounds, pitches, group volumes and mutes it is told.
using System.Collections.Generic;

public static class MasterAudio {
	public static List<string> Events = new List<string>();
	public static List<string> Played = new List<string>();
	public static Dictionary<string, float> Pitches = new Dictionary<string, float>();
	public static Dictionary<string, float> GroupVolumes = new Dictionary<string, float>();
	public static HashSet<string> Muted = new HashSet<string>();

	public static void FireCustomEvent(string eventName) { Events.Add(eventName); }
	// Pitches is keyed by the sound group.
	public static void ChangeVariationPitch(string sType, bool changeAllVariations, string variationName, float pitch) { Pitches[sType] = pitch; }
	public static void PlaySound(string sType) { Played.Add(sType); }
	public static void SetGroupVolume(string sType, float volume) { GroupVolumes[sType] = volume; }
	public static void MuteGroup(string sType) { Muted.Add(sType); }
	public static void UnmuteGroup(string sType) { Muted.Remove(sType); }
}
