using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
 
public class SystemaScript : MonoBehaviour {
 
	[Serializable]
	public class SystemaSettings
	{
		/// <summary>
		/// Placeholders; Awake overwrites all of them from CustomPlayerPrefs.
		/// </summary>
		public int 		idGameGALVALIX      = 0;
		public string 	rateAppIDios    = "YOUR_APPLE_APP_ID";
		public string 	rateAppIDand    = "market://";
		public string 	videoAdsAppIos  = "YOUR_UNITY_ADS_GAME_ID";
		public string 	videoAdsAppAnd  = "YOUR_UNITY_ADS_GAME_ID";
		public string 	videoAdsIDios 	= "YOUR_UNITY_ADS_ZONE_ID";
		public string 	videoAdsIDand   = "YOUR_UNITY_ADS_ZONE_ID";
		public string	likedUsPageId   = "YOUR_FACEBOOK_PAGE_ID";
		public string 	likedUsPageUrl  = "https://www.facebook.com/SamplePublisherPage";
	}
	
	
	[HideInInspector]
	public NetworkGalvalixBased 	network			= null;
	[HideInInspector]
	public NetworkGalvalixLogin		loginScript		= null;
	[HideInInspector]
	public SystemPlayerPrefs 	ppScript		= null;
	[HideInInspector]
	public SystemGUI         	sysGui			= null;
	[HideInInspector]
	public LanguageController	langScript      = null;
	[HideInInspector]
	public UniWebView[]      	web         	= null;
	[HideInInspector]
	public UnityAds          	videoAdsSettings= null;
	[HideInInspector]
	public UnityAdsTest      	videoAds        = null;
	[HideInInspector]
	public BannerBehave      	googleAds       = null;
	[HideInInspector]
	public UM_BillingExample 	inapp           = null;
	[HideInInspector]
	public SocialBehave      	social          = null;
	[HideInInspector]
	public MobileNativeRateUs	ratePopUp		= null;
	
	/*
	 * List of IAB arrays
	 * 0) id
	 * 1) Title
	 * 2) Description
	 * 3) Price in dollars
	 */
	[HideInInspector]
	public List<InAppProds>		inappProds;	
 
	[HideInInspector]
	public CustomPlayerPrefs	customPlayerPrefs;
	
	public SystemaSettings 		settings;
	
	/// <summary>
	/// When false, no duplicate check is made and each scene's copy lives alongside the others.
	/// </summary>
	public bool dontDestroy      		= true;
 
	Texture2D			avatar;
	Texture2D[]			testAvatars;
	
	public Hashtable            ppString;
	public Hashtable            ppBool;
	public Hashtable            ppInt;
	public Hashtable            ppFloat;
	public Hashtable            ppAchievements;
	public Hashtable            ppAchievementsCount;
	
	[Serializable]
	public class InAppProds {
		public string	id;
		public string	title;
		public string	description;
		public string	price;
		public bool		consumable;
	}
	
	[Serializable]
	public enum GATypes{
		Systema,
		IAP,
		Voltumna
	}
	
	
	void Awake() 
	{
		
		// Runs before the duplicate check, so a copy that is about to be destroyed still adds this
		// component and reads its values.
		customPlayerPrefs = gameObject.AddComponent("CustomPlayerPrefs") as CustomPlayerPrefs;
		// These values replace whatever the inspector holds in settings, so the inspector defaults
		// are never used.
		settings.idGameGALVALIX			= customPlayerPrefs.idGameGALVALIX;
		settings.rateAppIDios		= customPlayerPrefs.rateAppIDios;
		settings.rateAppIDand		= customPlayerPrefs.rateAppIDand;
 		settings.videoAdsAppIos		= customPlayerPrefs.videoAdsAppIos;
		settings.videoAdsAppAnd		= customPlayerPrefs.videoAdsAppAnd;
		settings.videoAdsIDios		= customPlayerPrefs.videoAdsIDios;
		settings.videoAdsIDand		= customPlayerPrefs.videoAdsIDand;
		settings.likedUsPageId		= customPlayerPrefs.likedUsPageId;
		settings.likedUsPageUrl		= customPlayerPrefs.likedUsPageUrl;
		
		ppString			= customPlayerPrefs.prefStrings();
		ppBool				= customPlayerPrefs.prefBools();
 		ppFloat				= customPlayerPrefs.prefFloats();
		ppInt				= customPlayerPrefs.prefInts();
		ppAchievements		= customPlayerPrefs.prefAchievements();
		ppAchievementsCount = customPlayerPrefs.prefAchievementsCounters();
		
		//logic for store in the scene only one Sistema
		if(dontDestroy)
		{
			// Counts every live SystemaScript, this one included, so a second copy loaded with a
			// later scene destroys itself and keeps the first. Destroy only takes effect at the
			// end of the frame, so the return is what stops this copy from wiring components and
			// touching saved data.
			int n = FindObjectsOfType(typeof(SystemaScript)).Length;
			
			if (n > 1)
			{
				Destroy(gameObject);
				return;
			}
			else
				DontDestroyOnLoad(gameObject);
		}
		
		//take all the components
		web					= GetComponentsInChildren<UniWebView>();
		videoAdsSettings	= GetComponentInChildren<UnityAds>();
		videoAds         	= GetComponentInChildren<UnityAdsTest>();
		googleAds			= GetComponentInChildren<BannerBehave>();
	    // Unlike the two ad components below, inapp, social, network, loginScript and ppScript are
	    // used without a null check, so a child missing any of them makes Awake throw.
	    inapp				= GetComponentInChildren<UM_BillingExample>();
		/*
		 * IMPORTANTE: 	il GameObject da passare al billing DEVE ESSERE quello 
  		 * 				dove si trova lo script SystemaScript
		  */
		inapp.StartIAP(gameObject); 
		social              = GetComponentInChildren<SocialBehave>();
		network				= GetComponentInChildren<NetworkGalvalixBased>();
		loginScript			= GetComponentInChildren<NetworkGalvalixLogin>();
		ppScript			= GetComponentInChildren<SystemPlayerPrefs>();
		langScript			= GetComponentInChildren<LanguageController>();
		
		sysGui = GetComponent<SystemGUI>();
		
		// Needs ppScript, which is fetched just above, and hands it the tables before the install
		// check below runs.
		HashMaker();
		
		network.game				= settings.idGameGALVALIX;
		loginScript.game		= settings.idGameGALVALIX;
		ppScript.game			= settings.idGameGALVALIX;
		
		// The Unity Ads components are optional; without them their IDs are simply not passed on.
		if(	videoAdsSettings != null)
		{
			videoAdsSettings.gameIdForAndroid 	= settings.videoAdsAppAnd;
			videoAdsSettings.gameIdForIOS 		= settings.videoAdsAppIos;
		}
		
		if(	videoAds != null)
		{
			videoAds.adsAndroid 	= settings.videoAdsIDand;
			videoAds.adsIos 		= settings.videoAdsIDios;
		}
		
		social.fbSettings.likedUsPageId		= settings.likedUsPageId;
		social.fbSettings.likedUsPageUrl	= settings.likedUsPageUrl;
		
		/*--- Check PlayerPrefs ---*/
		if(!ppScript.HasKey("install"))
			ppScript.Blanker();
		else
			ppScript.CheckUpdatePlayerPref();
 
	}
	
	/// <summary>
	/// The same Hashtable objects are shared, not copied, so a change made through ppScript shows
	/// in the pp fields here too.
	/// </summary>
	void HashMaker()
	{
		ppScript.ppStrings		   	= ppString;
		ppScript.ppBools		   	= ppBool;
		ppScript.ppInts			   	= ppInt;
		ppScript.ppFloats		   	= ppFloat;
		ppScript.ppAchievements	   	= ppAchievements;
		ppScript.ppAchievementsCounts = ppAchievementsCount;
	}
 
 
	/*
	 * Funzione che smista le cose da spedire al Google Analysis
	 */
	public void GamAnal(GATypes type)
	{
		switch (type)
		{
			 case GATypes.Systema:
            break;
		 
		     default :
            break;
 		}
	}
	
	public Font ChangeLanguage(string newLang)
	{
		langScript.SetLanguage(newLang);
		return langScript.CurrentFont();
	}
	
	public void MoreGamesOpen()
	{
		// Always the first UniWebView found among the children; with none found the index throws.
		web[0].Show();
	}
	
	public void MoreGamesClose()
	{
		web[0].Hide();
	}
	
	public void VideoAdsOpen(GameObject caller)
	{
		videoAds.ShowAds(caller);
	}
 
	public void GoogleAdsBannerShow(TextAnchor anchor, GADBannerSize size = GADBannerSize.BANNER)
	{
		googleAds.ShowBanner(anchor, size);
	}
	
	public void GoogleAdsBannerHide()
	{
		googleAds.HideBanner();
	}
	
	public void GoogleAdsInterstitial()
	{
		googleAds.ShowInterstitial();
	}
 
	public void RateAppPopUp()
	{
		// A new popup is built on every call and replaces the previous reference.
		ratePopUp = new MobileNativeRateUs("Like this game?", "Please rate to support future updates!", "OK", "DOPO", "NO");
		ratePopUp.SetAppleId(settings.rateAppIDios);
		ratePopUp.SetAndroidAppUrl(settings.rateAppIDand);
		ratePopUp.Start();
	}
	
	public void InAppBuyProduct(string id, GameObject caller)
	{
 		inapp.BuyProduct(id, caller);
	}
	
	public void InAppRestoreIosProducts()
	{
 		inapp.IosRestorePurchases();
	}
	
	
	/*
	 * Funzioni che avviano il video recording
	 */
	public void VideoRecordingStart(GameObject caller)
	{
	}
	
	public void VideoRecordingStop()
	{
	}
	
	public void VideoRecordingSharePage()
	{
 
	}
	
	
	/////////////////////////////////////////////////////////
	//// SOCIAL
	/*
	 * So che saltera agli occhi ma ho ceato anche una versione multigioco per i post..
	 * ho visto che alla gente stava sullo stomaco non avere il tasto del like a portata
	 * di mouse (EG per Besiege) e quindi aggiunta opzione.
	 */
	public void FacebookLogin(GameObject caller)
	{
		network.isLoading = true;
		social.FacebookLogin(caller);
		
		
	}
 
	public void FacebookShare(GameObject caller, string flink, string flinkname, string flinkcaption, string flinkdescription, string fpicture)
	{
		social.FacebookShare(caller, flink, flinkname, flinkcaption, flinkdescription, fpicture);
	}
	
	public void FacebookInvite(GameObject caller, string message)
	{
		
		social.FacebookInvite(caller, message);
	}
	
	public void FacebookLikePage(GameObject caller)
	{
		social.FacebookLikePage(caller);
	}
	
	//Social Friends FB
	public void FacebookFriendsList(GameObject caller, int num)
	{
		social.LoadFriendsInfo(caller, num);
	}
	
	//Social Loading App Score
	public void FacebookLoadScoreListForApp(GameObject caller)
	{
		social.LoadAppScores(caller);
	}
	
	//Social Loading Facebook Score from current user
	public void FacebookLoadCurrentUserScore(GameObject caller)
	{
		social.LoadScore(caller);
	}
 
	//Social Post Facebook Score
	public void FacebookSubmitPlayerScore(GameObject caller, int score)
	{
		social.SubmitScore(caller, score);
	}
 
	//Social Delete FB score
	public void FacebookDeletePlayerScore(GameObject caller)
	{
		social.DeletePlayerScores(caller);
	}
	
	
	//// CALLBACKS
	//Social NetworkClassic CallBack Ads Video Success.
	public void VideoAdsCallBack(string reward){
        Debug.Log("Successful video ad thingy con reward: (questa stringa è ignorabile se hai solo un tipo di videoAD) "+reward);
	}
	
	public void InAppProductsReadyCallBack(bool success)
	{
		if(success)
		{
			List<UM_InAppProduct> productCodes = inapp.ProductResult();
			
			// Appends without clearing, so a second successful callback adds every product again.
			foreach(UM_InAppProduct product in productCodes)
			{
				InAppProds prod = new InAppProds();
				prod.id = product.id;
				// Keeps the text before the first '(', so "Gold Pack (My Game)" becomes "Gold Pack
				// " with its trailing space. A title that has no '(' stays whole, and one that has
				// its own '(' is cut there too.
				string[] titles = product.AndroidTemplate.title.Split('('); //Android API remove the App title at the end of string IAP
				prod.title = titles[0];
				prod.description = product.AndroidTemplate.description;
				prod.price = product.AndroidTemplate.price;
				prod.consumable = product.IsConsumable;
				inappProds.Add(prod);
			}
		}
	}
	
	//Social NetworkClassic CallBack Ads Video Success. //Not used by Facebook...
	public void VideoReplayUploadedCallBack(){
        Debug.Log("Video uploadato con successo! Rewarda il tipo!");
	}
	
	//Social OnFailure Callback
	public void FacebookFailure(string reason){
        Debug.Log("Failed for reson: "+reason);
	}
	
	//Social OnLoginSucces Callback
	public void FacebookLoginSuccess(string[] result){
 
		// The user has to be set first, because both coroutines below read it. The login and the
		// photo download then run side by side.
		loginScript.SetCurrentUser(result);
 		
		StartCoroutine(loginScript.Login());
		
		// The downloaded texture replaces avatar once the request finishes.
		StartCoroutine( PhotoShow(loginScript.currentUser.avatar) );
 	}
	
	//Social OnPost Callback
	public void FacebookPostedSuccess(bool ok){
        Debug.Log(ok);
		
 	}
	
	//Social CallBack Invite Facebook
	public void FacebookInviteSuccess(CEvent e){
	 
        Debug.Log(e.name);
	}
	
	//Social CallBack LikedUs Facebook
	public void FacebookLikedUsSuccess(bool ok){
        Debug.Log(ok);
	}
	
	//Social CallBack friendsList
	public void FacebookFriendsListSuccess(List<FacebookUserInfo> fbFriends)
	{
		int i = 0;
		// Sized to the friend count; holds the square profile image URLs.
		string[] profileUrls = new string[fbFriends.Count];
		foreach (FacebookUserInfo friend in fbFriends) 
		{
			Debug.Log(friend.GetProfileUrl(FacebookProfileImageSize.square));
            Debug.Log(friend.username);
			profileUrls[i] = friend.GetProfileUrl(FacebookProfileImageSize.square);
			i++;
		}
		StartCoroutine( PhotoShowArray(profileUrls) );
	}	
	
	//Social CallBack AppScore
	public void FacebookAppScoreSuccess (Dictionary<string, FBScore> fbAllScore)
	{
		Debug.Log( fbAllScore );
 
		foreach(KeyValuePair<string, FBScore> pair in fbAllScore) 
		{
				Debug.Log(pair.Key+":"+pair.Value.UserName+":"+pair.Value.value);
		}
 
	}	
	
	//Social CallBack Facebook User Score
	public void FacebookUserScoreSuccess (int fbUserScore)
	{
		Debug.Log("/***//***/"+fbUserScore);
 
	}
	
	//Facebook post score
	public void FacebookCurrentUserScoreSuccess(FB_APIResult result)
	{
		Debug.Log("successo: "+result.IsSucceeded+":"+result.responce);
	}
	
	//Facebook delete score
	public void FacebookCurrentUserScoreDeletedSuccess(FB_APIResult result)
	{
		Debug.Log("cancellato: "+result.IsSucceeded+":"+result.responce);
	}
	
	//my photo
	IEnumerator PhotoShow (string url){
		WWW www = new WWW(url);
        yield return www;
		avatar 	= www.texture;
		www.Dispose();
	}
	
	//My array foto
	IEnumerator PhotoShowArray (string[] urls){
		WWW www;
		// One slot per URL. Downloads run one after another, and a slot stays null when its
		// texture is null.
		testAvatars = new Texture2D[urls.Length];
		 
        for (int i = 0; i < urls.Length; i++)
        {
			
            www = new WWW(urls[i]);
            yield return www;
 			if(www.texture != null)
			testAvatars[i] = www.texture;
			www.Dispose();
        }
	}
 
}
