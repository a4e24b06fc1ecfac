using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists what nameList names: "friend" for the Facebook friends (asked once per nameList change),
/// "challenge_<mode>" for that mode's challenges, none of which are stored yet.
/// </summary>
public class ChallengeGUI : MonoBehaviour {
	public string nameList;
	private string shownList;
	private List<FacebookUserInfo> friends;
	private SystemaScript systemaScript;

	void OnGUI() {
		if(systemaScript == null)
			systemaScript = GameObject.Find("zSystem").GetComponent<SystemaScript>();
		systemaScript.sysGui.GuiEnabling();
		if(nameList != shownList) {
			shownList = nameList;
			friends = null;
			if(nameList == "friend")
				systemaScript.FacebookFriendsList(gameObject, 20);
		}
		if(nameList == "friend") {
			if(friends != null)
				foreach(FacebookUserInfo friend in friends)
					GUILayout.Label(friend.username);
		}
		else if(nameList.StartsWith("challenge_"))
			GUILayout.Label("No challenges");
	}

	public void FacebookFriendsListSuccess(List<FacebookUserInfo> fbFriends) {
		friends = fbFriends;
	}

	public void FacebookFailure(string error) {
		Debug.LogWarning("ChallengeGUI: " + error);
	}
}
