using UnityEngine;

public class TweenGhostRoadObject : MonoBehaviour {
	private Renderer[] renders;
	private bool show;
	private float timer,defaultTimer;
	
	// Use this for initialization
	void Start () {
		renders=GetComponentsInChildren<Renderer>();
		// Child renderers toggle every 0.2 seconds, so the object blinks.
		defaultTimer=0.2f;
		timer=defaultTimer;
	}
	
	// Update is called once per frame
	void Update () {
		timer-=Time.deltaTime;
		if(timer<=0) {
			for(int i=0; i<renders.Length; i++) {
				// The first toggle applies show while it is still false, so renderers start
				// hidden.
				renders[i].enabled=show;
			}
			show=!show;
			timer=defaultTimer;
		}
	}
}
