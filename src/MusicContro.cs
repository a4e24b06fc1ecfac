using UnityEngine;

/// <summary>
/// Layered music on the main camera: four leads, the MasterAudio groups "Lead0" to "Lead3".
/// </summary>
public class MusicContro : MonoBehaviour {
	private bool started;

	public void StartMusic() {
		if(started)
			return;
		started = true;
		for(int i = 0; i < 4; i++)
			MasterAudio.PlaySound("Lead" + i);
	}

	public void EnterTheLead(int n, float volume) {
		MasterAudio.SetGroupVolume("Lead" + n, volume);
	}
}
