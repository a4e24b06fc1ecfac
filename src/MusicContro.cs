using UnityEngine;

/// <summary>
/// Layered music on the main camera: four leads, the MasterAudio groups "Lead0" to "Lead3".
/// </summary>
public class MusicContro : MonoBehaviour {
	public static readonly string[] Leads = { "Lead0", "Lead1", "Lead2", "Lead3" };
	private bool started;

	public void StartMusic() {
		if(started)
			return;
		started = true;
		foreach(string lead in Leads)
			MasterAudio.PlaySound(lead);
	}

	public void EnterTheLead(int n, float volume) {
		MasterAudio.SetGroupVolume(Leads[n], volume);
	}
}
