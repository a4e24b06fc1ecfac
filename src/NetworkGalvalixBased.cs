using UnityEngine;
using SimpleJSON;
using System.Collections;

/// <summary>
/// Connection state shared by the network scripts: isLoading drives SystemGUI's busy overlay,
/// isConnected is set by CheckConnection from the server named by NetworkGalvalixLogin.daUrl.
/// </summary>
public class NetworkGalvalixBased : MonoBehaviour {
	[HideInInspector]
	public int game;
	public bool isLoading;
	public bool isConnected;

	public IEnumerator CheckConnection() {
		WWW check = new WWW(GetComponent<NetworkGalvalixLogin>().daUrl + "web/check");
		yield return check;
		isConnected = string.IsNullOrEmpty(check.error) && JSON.Parse(check.text)["status"].ToString() == "\"ok\"";
	}
}
