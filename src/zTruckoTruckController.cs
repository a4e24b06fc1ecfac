/*
 * When the scene starts, starts the music on the object named "Main Camera" and switches on the
 * truck and air pump sounds.
 */
using UnityEngine;

public class zTruckoTruckController : MonoBehaviour {
    Audio audioScript;
    void Start() {
		MusicContro musicData = GameObject.Find("Main Camera").GetComponent<MusicContro>();
		audioScript = new Audio();
		musicData.StartMusic();
		audioScript.ChangeAudio((int)Audio.Name.Truck, true);
		audioScript.ChangeAudio((int)Audio.Name.AirPump, true);
    }
} 
