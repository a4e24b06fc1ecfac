/*
 * Relays requests from game objects to the SPFacebook singleton and reports each result back by
 * SendMessage to callBackObj. Awake subscribes handlers to SPFacebook's named events and then
 * calls Init. Every public request method that takes a caller first stores it in callBackObj, so
 * replies go to whoever asked last, not necessarily to whoever made the matching request. Some
 * handlers cache results in the public fb fields, and then send a success message or
 * FacebookFailure with the handler's name. Liking the page is a loop across app focus: check
 * likes, load them, open the page, then report the state once the player comes back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SocialBehave : MonoBehaviour {
	#region Facebook Settings
	[Serializable]
	public class FacebookSettings {
		public string likedUsPageId;
		public string likedUsPageUrl;
	}
	#endregion

	#region Social Variables
	[HideInInspector]
	public FacebookSettings fbSettings;

	/// <summary>
	/// Single shared receiver for every result message. Awake sets it to this object so that an
	/// automatic login in OnInit has a target.
	/// </summary>
	[HideInInspector]
	public GameObject callBackObj;

//FACEBOOK
	[HideInInspector]
	public bool fbLogged;
	[HideInInspector]
	public bool fbPosted;

	[HideInInspector]
	public bool fbScoreSent = false;
	[HideInInspector]
	public bool fbScoreDeleted = false;

	[HideInInspector]
	public FacebookUserInfo fbUser;
	[HideInInspector]
	public List<FacebookUserInfo> fbFriends;
	[HideInInspector]
	public int fbUserScore;
	[HideInInspector]
	public Dictionary<string,FBScore> fbAllScore;

//SYSTEM
	private bool fbSystemLogging;
	/// <summary>
	/// True from the moment CheckLikePage opens the page URL until FacebookLikePage reports on
	/// return. While it is set, regaining focus reruns FacebookLikePage.
	/// </summary>
	private bool fbSystemLikeUsChecking;
	#endregion

	#region Social Initialization
	// Use this for initialization
	void Awake() {
		SA_Singleton<SPFacebook>.instance.addEventListener("facebook_inited", OnInit);
		SA_Singleton<SPFacebook>.instance.addEventListener("authentication_succeeded", OnAuth);
		// Authentication failures and user-data failures share one handler, so the receiver gets
		// the same OnUserDataLoadFailed string for both.
		SA_Singleton<SPFacebook>.instance.addEventListener("authentication_failed", OnUserDataLoadFailed);

		SA_Singleton<SPFacebook>.instance.addEventListener("user_data_loaded", OnUserDataLoaded);
		SA_Singleton<SPFacebook>.instance.addEventListener("user_data_failed_to_load", OnUserDataLoadFailed);

		SA_Singleton<SPFacebook>.instance.addEventListener("friends_data_loaded", OnFriendsDataLoaded);
		SA_Singleton<SPFacebook>.instance.addEventListener("friends_failed_to_load", OnFriendDataLoadFailed);

		SA_Singleton<SPFacebook>.instance.addEventListener("post_failed", OnPostFailed);
		SA_Singleton<SPFacebook>.instance.addEventListener("post_succeeded", OnPost);

		SA_Singleton<SPFacebook>.instance.addEventListener("app_request_complete", OnAppInviteRequestComplete);
		
		SA_Singleton<SPFacebook>.instance.addEventListener("game_focus_changed", OnFocusChanged);
		SA_Singleton<SPFacebook>.instance.addEventListener("likes_list_loaded", OnLikesLoaded);
		
		SA_Singleton<SPFacebook>.instance.addEventListener("player_scores_request_complete", OnPlayerScoreRequestComplete);
		SA_Singleton<SPFacebook>.instance.addEventListener("app_scores_request_complete", OnAppScoreRequestComplete);
		SA_Singleton<SPFacebook>.instance.addEventListener("submit_score_request_complete", OnSubmitScoreRequestComplete);
		SA_Singleton<SPFacebook>.instance.addEventListener("delete_scores_request_complete", OnDeleteScoreRequestComplete);
		
		callBackObj = gameObject;
		// Called after all listeners are subscribed, so events raised by initialisation have
		// handlers.
		SA_Singleton<SPFacebook>.instance.Init();
	}
	#endregion

	#region Base Management
	public void LoadFriendsInfo(GameObject caller, int num = 20) {
		callBackObj = caller;
		SA_Singleton<SPFacebook>.instance.LoadFrientdsInfo(num);
	}

	public void FacebookLogin(GameObject caller) {
		callBackObj = caller;
		// On success the chain is OnAuth, LoadUserData, OnUserDataLoaded and SocialLogin, ending
		// in FacebookLoginSuccess on the caller.
		SA_Singleton<SPFacebook>.instance.Login("email, publish_actions");
	}
	
	public void FacebookShare(GameObject caller, string flink, string flinkname, string flinkcaption, string flinkdescription, string fpicture) {
		callBackObj = caller;
		SA_Singleton<SPFacebook>.instance.PostWithAuthCheck(string.Empty, flink, flinkname, flinkcaption, flinkdescription, fpicture);
	}
	
	public void FacebookInvite(GameObject caller, string msg) {
		callBackObj = caller;
		SA_Singleton<SPFacebook>.instance.AppRequest(msg);
	}
	
	/// <summary>
	/// Sends FacebookLikedUsSuccess either at once or after a detour. Example: the page is not
	/// liked and the flag is clear, so LoadLikes runs. OnLikesLoaded still finds no like and opens
	/// the page. When focus returns, this method runs again with the flag set and sends the current
	/// answer, true or false. That return branch is the only one that can send false.
	/// </summary>
	public void FacebookLikePage(GameObject caller) {
		callBackObj = caller;
		bool userAlreadyLikesPage = SA_Singleton<SPFacebook>.instance.IsUserLikesPage(SA_Singleton<SPFacebook>.instance.UserId, fbSettings.likedUsPageId);
		if (fbSystemLikeUsChecking) {
			// Cleared before reporting, so a second focus callback for the same return takes the
			// normal branch instead of reporting again.
			fbSystemLikeUsChecking = false;
			callBackObj.SendMessage("FacebookLikedUsSuccess", userAlreadyLikesPage);
			return;
		}
		if (!userAlreadyLikesPage) {
			SA_Singleton<SPFacebook>.instance.LoadLikes(SA_Singleton<SPFacebook>.instance.UserId, fbSettings.likedUsPageId);
		} else {
			callBackObj.SendMessage("FacebookLikedUsSuccess", userAlreadyLikesPage);
		}
	}
	
	public void LoadAppScores(GameObject caller) {
		callBackObj = caller;
		SA_Singleton<SPFacebook>.instance.LoadAppScores();
	}
	
	public void LoadScore(GameObject caller) {
		callBackObj = caller;
		SA_Singleton<SPFacebook>.instance.LoadPlayerScores();
	}
	
	public void SubmitScore(GameObject caller, int score) {
		callBackObj = caller;
		SA_Singleton<SPFacebook>.instance.SubmitScore(score);
	}

	public void DeletePlayerScores(GameObject caller) {
		callBackObj = caller;
		SA_Singleton<SPFacebook>.instance.DeletePlayerScores();
	}
	#endregion

	#region Extended Management
	/// <summary>
	/// Does not touch callBackObj; SPShareUtility handles this share, and no result message comes
	/// from this class.
	/// </summary>
	public void FacebookShare(string msg, Texture2D texture = null) {
		SPShareUtility.FacebookShare(msg, texture);
	}
	#endregion

	#region Utility Methods
	/// <summary>
	/// Packs the login data in a fixed order (email, username, password, social, avatar), and the
	/// FacebookLoginSuccess receiver must index it in that order.
	/// </summary>
	void SocialLogin(string email,string username,string password,string social,string avatar) {
		string[] par = new string[5];
		par[0] = email;
		par[1] = username;
		par[2] = password;
		par[3] = social;
		par[4] = avatar;
		callBackObj.SendMessage("FacebookLoginSuccess", par);
	}
	
	private void CheckLikePage() {
		fbSystemLikeUsChecking = true;
		Application.OpenURL(fbSettings.likedUsPageUrl);
	}
	#endregion

	#region Delegates
	void OnLikesLoaded() {
		bool userAlreadyLikesPage = SA_Singleton<SPFacebook>.instance.IsUserLikesPage(SA_Singleton<SPFacebook>.instance.UserId, fbSettings.likedUsPageId);
		if (!userAlreadyLikesPage) CheckLikePage();
		else {
			callBackObj.SendMessage("FacebookLikedUsSuccess", userAlreadyLikesPage);
		}
	}
	
	void OnAppInviteRequestComplete(CEvent e) {
		callBackObj.SendMessage("FacebookInviteSuccess", e);
	}
	
	void OnPlayerScoreRequestComplete(CEvent e) {
		FB_APIResult res = e.data as FB_APIResult;
		if (res.IsSucceeded) {
			// Reads the current player's score for this app's id from the data SPFacebook has
			// loaded.
			fbUserScore = SA_Singleton<SPFacebook>.instance.GetCurrentPlayerIntScoreByAppId(FB.AppId);
			callBackObj.SendMessage("FacebookUserScoreSuccess", fbUserScore);
		} else {
			// Each failure sends its handler's name, so one FacebookFailure receiver can tell the
			// requests apart.
			callBackObj.SendMessage("FacebookFailure", "OnPlayerScoreRequestComplete");
		}
	}
	
	void OnAppScoreRequestComplete(CEvent e) {
		FB_APIResult res = e.data as FB_APIResult;
		if (res.IsSucceeded) {
			fbAllScore = SA_Singleton<SPFacebook>.instance.appScores;
			callBackObj.SendMessage("FacebookAppScoreSuccess", fbAllScore);
		} else {
			callBackObj.SendMessage("FacebookFailure", "OnAppScoreRequestComplete");
		}
	}
	
	void OnSubmitScoreRequestComplete(CEvent e) {
		FB_APIResult res = e.data as FB_APIResult;
		if (res.IsSucceeded) {
			fbScoreSent = true;
			callBackObj.SendMessage("FacebookCurrentUserScoreSuccess", res);
		} else {
			callBackObj.SendMessage("FacebookFailure", "OnSubmitScoreRequestComplete");
		}
	}
	
	void OnDeleteScoreRequestComplete(CEvent e) {
		FB_APIResult res = e.data as FB_APIResult;
		if (res.IsSucceeded) {
			fbScoreDeleted = true;
			callBackObj.SendMessage("FacebookCurrentUserScoreDeletedSuccess", res);
		} else {
			callBackObj.SendMessage("FacebookFailure", "OnDeleteScoreRequestComplete");
		}
	}
	
	/// <summary>
	/// Unity's own focus callback; together with OnFocusChanged it gives two paths back into the
	/// like check.
	/// </summary>
	void OnApplicationFocus(bool focus) {
		if (focus && fbSystemLikeUsChecking)
			FacebookLikePage(callBackObj);
	}
	
	void OnFocusChanged(CEvent e) {
		bool focus = (bool)e.data;
		if (!focus) {
			// Pauses gameplay while Facebook has focus. Regaining focus sets the scale to 1,
			// replacing any other time scale that was in use.
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
			if (fbSystemLikeUsChecking)
				FacebookLikePage(callBackObj);
		}
	}

	void OnPost() {
		callBackObj.SendMessage("FacebookPostedSuccess", true);
	}
	
	void OnPostFailed() {
		callBackObj.SendMessage("FacebookFailure", "OnPostFailed");
	}
	
	void OnFriendDataLoadFailed() {
		callBackObj.SendMessage("FacebookFailure", "OnFriendDataLoadFailed");
	}
	
	void OnFriendsDataLoaded() {
		fbFriends = SA_Singleton<SPFacebook>.instance.friendsList;
		callBackObj.SendMessage("FacebookFriendsListSuccess", fbFriends);
	}
	
	void OnUserDataLoadFailed() {
		callBackObj.SendMessage("FacebookFailure", "OnUserDataLoadFailed");
	}
	
	void OnUserDataLoaded() {
		fbUser = SA_Singleton<SPFacebook>.instance.userInfo;
		string pwd = "SOCIAL_LOGIN_PASSWORD_PLACEHOLDER";
		SocialLogin(fbUser.email,fbUser.username,pwd,"facebook",fbUser.GetProfileUrl(FacebookProfileImageSize.small));
	}
	
	void OnAuth() {
		fbLogged = true;
		SA_Singleton<SPFacebook>.instance.LoadUserData();
	}
	
	/// <summary>
	/// An existing session goes straight through OnAuth, so user data loads and
	/// FacebookLoginSuccess reaches callBackObj without anyone calling FacebookLogin.
	/// </summary>
	void OnInit() {
		if (SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
			OnAuth();
			fbLogged = true;
		} else {
			fbLogged = false;
		}
	}
	#endregion
}
