// Stand-in for the Facebook plug-in: a sign-in with the user, friends and liked pages the host sets; scores kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class CEvent {
	public string name;
	public object data;
	public CEvent(string name, object data) { this.name = name; this.data = data; }
}

public class FB_APIResult {
	public bool IsSucceeded;
	public string responce;
	public FB_APIResult(bool ok, string responce) { IsSucceeded = ok; this.responce = responce; }
}

public enum FacebookProfileImageSize { square, small }

public class FacebookUserInfo {
	public string id, name, username, email;
	// Always this machine: the picture is never fetched from outside.
	public string GetProfileUrl(FacebookProfileImageSize size) { return "http://127.0.0.1:1/avatar/" + id + "?type=" + size; }
}

public class FBScore {
	public string UserId, UserName;
	public int value;
}

public static class FB {
	/// <summary>
	/// A fixed id here. In the Facebook SDK for Unity, FB.AppId is the id the app was set up with,
	/// read when the SDK initialises.
	/// </summary>
	public static string AppId = "100000000000001";
}

public static class SPShareUtility {
	public static void FacebookShare(string text, Texture2D texture) {
		SA_Singleton<SPFacebook>.instance.shares.Add(new KeyValuePair<string, Texture2D>(text, texture));
	}
}

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	static T inst;
	// A destroyed instance counts as missing, so a fresh engine gives a fresh one.
	public static T instance {
		get {
			if ((UnityEngine.Object)inst == null) {
				GameObject go = new GameObject(typeof(T).Name);
				inst = go.AddComponent<T>();
				DontDestroyOnLoad(go);
			}
			return inst;
		}
	}
}

// Every request answers at once by dispatching its event. Host: set hostUser, hostFriends, likedPages (and
// IsLoggedIn for a kept session) on SA_Singleton<SPFacebook>.instance; SetFocus(bool) dispatches game_focus_changed.
public class SPFacebook : SA_Singleton<SPFacebook> {
	public FacebookUserInfo hostUser;
	public List<FacebookUserInfo> hostFriends = new List<FacebookUserInfo>();
	public HashSet<string> likedPages = new HashSet<string>();
	// Records: posts {toId, link, name, caption, description, picture}, app request messages, shares.
	public List<string[]> posts = new List<string[]>();
	public List<string> requests = new List<string>();
	public List<KeyValuePair<string, Texture2D>> shares = new List<KeyValuePair<string, Texture2D>>();

	public bool IsLoggedIn { get; set; }
	public FacebookUserInfo userInfo;
	public List<FacebookUserInfo> friendsList = new List<FacebookUserInfo>();
	// This app's scores by user id.
	public Dictionary<string, FBScore> appScores = new Dictionary<string, FBScore>();
	readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

	bool On { get { return IsLoggedIn && hostUser != null; } }
	public string UserId { get { return On ? hostUser.id : ""; } }

	public void addEventListener(string evt, Action listener) { Add(evt, listener); }
	public void addEventListener(string evt, Action<CEvent> listener) { Add(evt, listener); }
	void Add(string evt, Delegate d) {
		if (!listeners.ContainsKey(evt)) listeners[evt] = new List<Delegate>();
		listeners[evt].Add(d);
	}

	// Listeners on destroyed objects are dropped; one listener's exception is logged, as Unity would.
	public void Dispatch(string evt, object data = null) {
		List<Delegate> l;
		if (!listeners.TryGetValue(evt, out l)) return;
		l.RemoveAll(d => d.Target is UnityEngine.Object && (UnityEngine.Object)d.Target == null);
		foreach (Delegate d in l.ToArray()) {
			if (d.Target is UnityEngine.Object && (UnityEngine.Object)d.Target == null) continue;
			try {
				if (d is Action) ((Action)d)();
				else ((Action<CEvent>)d)(new CEvent(evt, data));
			} catch (Exception e) { Debug.LogException(e); }
		}
	}

	// Host: the game gains or loses focus.
	public void SetFocus(bool focus) { Dispatch("game_focus_changed", focus); }

	public void Init() { Dispatch("facebook_inited"); }

	public void Login(string scopes) {
		IsLoggedIn = hostUser != null;
		Dispatch(IsLoggedIn ? "authentication_succeeded" : "authentication_failed");
	}

	public void LoadUserData() {
		if (On) userInfo = hostUser;
		Dispatch(On ? "user_data_loaded" : "user_data_failed_to_load");
	}

	public void LoadFrientdsInfo(int limit) {
		if (On) friendsList = hostFriends.Take(limit).ToList();
		Dispatch(On ? "friends_data_loaded" : "friends_failed_to_load");
	}

	public void PostWithAuthCheck(string toId, string link, string linkName, string caption, string description, string picture) {
		if (!IsLoggedIn) Login("publish_actions");
		if (On) posts.Add(new[] { toId, link, linkName, caption, description, picture });
		Dispatch(On ? "post_succeeded" : "post_failed", Result(On ? JsonConvert.SerializeObject(new { id = UserId + "_" + posts.Count }) : null));
	}

	public void AppRequest(string message) {
		if (On) requests.Add(message);
		Dispatch("app_request_complete", Result(On ? JsonConvert.SerializeObject(new { request = requests.Count.ToString(), to = hostFriends.Select(f => f.id) }) : null));
	}

	public bool IsUserLikesPage(string userId, string pageId) { return On && userId == UserId && likedPages.Contains(pageId); }

	public void LoadLikes(string userId, string pageId) { Dispatch(On ? "likes_list_loaded" : "likes_list_failed_to_load"); }

	public void SubmitScore(int score) {
		if (On) appScores[UserId] = new FBScore { UserId = UserId, UserName = hostUser.name ?? hostUser.username, value = score };
		Dispatch("submit_score_request_complete", Result(On ? "true" : null));
	}

	public void LoadPlayerScores() { Dispatch("player_scores_request_complete", Result(On ? Scores(appScores.Values.Where(s => s.UserId == UserId)) : null)); }
	public void LoadAppScores() { Dispatch("app_scores_request_complete", Result(On ? Scores(appScores.Values) : null)); }

	public void DeletePlayerScores() {
		if (On) appScores.Remove(UserId);
		Dispatch("delete_scores_request_complete", Result(On ? "true" : null));
	}

	public int GetCurrentPlayerIntScoreByAppId(string appId) {
		FBScore s;
		return appId == FB.AppId && appScores.TryGetValue(UserId, out s) ? s.value : 0;
	}

	static FB_APIResult Result(string ok) { return new FB_APIResult(ok != null, ok ?? "{\"error\":\"not logged in\"}"); }
	static string Scores(IEnumerable<FBScore> scores) {
		return JsonConvert.SerializeObject(new { data = scores.Select(s => new { user = new { id = s.UserId, name = s.UserName }, score = s.value }) });
	}
}
