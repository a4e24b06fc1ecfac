/*
 * Runs the start menu: it builds the decorative trucks, restores saved settings and progress, and
 * routes each clicked button to the panel or action that fits the panel now open. Awake creates
 * the GUI and input helpers that Start and every later step use. Update polls the input controller
 * each frame and passes any click to CheckInput, which dispatches first on the open panel's name
 * and then on the button's name. The buttonAlreadyClicked flag is shared by the handlers: most
 * branches act only while it is false, and WaitForTruckAnimation leaves it true until the next
 * scene loads. Progress, options and purchased items are read from and written to the preferences
 * helper under keys such as "lifecount_0" and "state_level_0".
 */
using UnityEngine;
using System.Collections;

public class zStartController : MonoBehaviour {
	public GUIController guiControllerScript;
	private Audio audioScript;
	private InputController inputControllerScript;
	private bool buttonAlreadyClicked;
	private bool canContinue;
	private string currentLevelState;
	private int currentLevel;
	/// <summary>
	/// Number of trucks spawned at Start; WaitForTruckAnimation drives the one at index 1, so it
	/// must be at least 2.
	/// </summary>
	private int numTrucksStart=2;
	private int numOldLady;
	private int numWip;
	private int numLives;
	private Vector3 truckStart;
	private Vector3 truckEnd;
	private TruckController[] trucksController;
	private SystemaScript systemaScript;
	private Credits creditScript;
	private bool tutorialValue;
	private InappPurchase inappPurchaseScript;
	private ChallengeGUI challengeGUIScript;
	private GameModeType gameModeType;
	/// <summary>
	/// Index into the fixed values 1, 3 and 5 that ManageNumLevelChallenge shows; it is kept
	/// between 0 and 2.
	/// </summary>
	private int numLevelChallengeIndex;
	
	/**
		Inizializza le variabili non definibili in fase di editor.
	*/
	private void Awake() {
		// WaitForSeconds in WaitForTruckAnimation follows Time.timeScale, so resetting it to 1
		// keeps the truck animation and scene change at normal speed.
		Time.timeScale = 1.0f;
		systemaScript = GameObject.Find("zSystem").GetComponent<SystemaScript>();
		challengeGUIScript = GameObject.Find("ChallengeGUI").GetComponent<ChallengeGUI>();
		challengeGUIScript.enabled = false;
		// Created here in Awake so the GUI and input helpers already exist when Start and the
		// first Update use them.
		guiControllerScript = new GUIController(0);
		inputControllerScript = new InputController();
	}
	
	/**
		Inventa e setta le variabili di gioco. Inizia le animazioni e setta lo stato
		del gioco. Controlla se l'utente è loggato e attraverso i PrefsManager 
		imposta opzioni e valori di punteggio.
	*/
	private void Start() {
		// The two marker objects fix where the trucks line up and where they drive to; Start and
		// WaitForTruckAnimation both use these positions.
		truckStart=GameObject.Find("TruckStart").transform.position;
		truckEnd=GameObject.Find("TruckEnd").transform.position;
		GameObject truckRes=Resources.Load("Trucks/Truck") as GameObject;
		trucksController=new TruckController[numTrucksStart];
		// One random colour is shared by every truck's body material and particles, so the whole
		// convoy matches.
		Color truckColor=new Color(Random.Range(0.0f,1.0f),Random.Range(0.0f,1.0f),Random.Range(0.0f,1.0f));
		for(int i=0; i<numTrucksStart; i++) {
			GameObject truckObj=Instantiate(truckRes) as GameObject;
			truckObj.transform.Find("truck").transform.renderer.materials[2].color=truckColor;
			trucksController[i]=truckObj.GetComponent<TruckController>();
			// Trucks are spaced 0.7 units apart along x behind the start marker: truck 0 at
			// truckStart, truck 1 at truckStart minus (0.7, 0, 0).
			trucksController[i].gameObject.transform.position=truckStart-new Vector3(0.7f*i,0,0);

			for(int j=0; j<trucksController[i].truckParticles.Length; j++) {
				trucksController[i].truckParticles[j].startColor=truckColor;
			}
		}
		// Only the first truck drives to the end marker now; the second one waits until a scene is
		// chosen.
		trucksController[0].MoveForward(truckEnd,false);
		MasterAudio.FireCustomEvent("truckIdleGame");
		
		//preferenze
		tutorialValue=systemaScript.ppScript.GetBool("tutorial",false);
		guiControllerScript.tutorialButton.value=tutorialValue;
		// Must run after the GUI exists, since it enables or disables the Continue button from the
		// saved progress.
		CheckCurrentLevelState();
		guiControllerScript.ActivateOnlyOnePanel("StartPanel");
		MusicContro musicData = GameObject.Find("Main Camera").GetComponent<MusicContro> ();
		audioScript=new Audio();
		musicData.StartMusic();
		// Start passes true to ChangeAudio while the settings buttons pass false; each call is
		// followed by refreshing the icon from GetAudioValue.
		audioScript.ChangeAudio(AudioType.MUSIC,true);
		guiControllerScript.ChangeAudioIcon(AudioType.MUSIC,audioScript.GetAudioValue(AudioType.MUSIC));
		audioScript.ChangeAudio(AudioType.GAMEPLAY,true);
		guiControllerScript.ChangeAudioIcon(AudioType.GAMEPLAY,audioScript.GetAudioValue(AudioType.GAMEPLAY));
		guiControllerScript.SetLanguageFlag(systemaScript.langScript.lang);
		TranslateAllLabels();

		// Cached counts of lives, workers and old ladies as they were saved;
		// InAppProductsBoughtCallBack rereads the stored values instead of trusting these.
		numLives=systemaScript.ppScript.GetInt("lifecount_0",false);
		numWip=systemaScript.ppScript.GetInt("num_lavori",false);
		numOldLady=systemaScript.ppScript.GetInt("num_vecchie",false);
		bool jerryIsDead=systemaScript.ppScript.GetBool("jerry_is_dead",false);
		creditScript=new Credits(jerryIsDead);
		guiControllerScript.SetLabel("CreditsLabel",creditScript.GetCredits());
		// A non-empty email on the current user is taken as being logged in, which selects the
		// profile window over the login window.
		if(systemaScript.loginScript.currentUser.email.Length>0) {
			SetLoggedWindow(true);
		}
		else {
			SetLoggedWindow(false);
		}

		inappPurchaseScript=new InappPurchase(guiControllerScript);
		
		systemaScript.googleAds.HideBanner (GADTypeAds.banner_start);
		systemaScript.googleAds.HideBanner (GADTypeAds.banner_game);
		// Sets the challenge level count to its default index 1, so the label reads 3.
		ManageNumLevelChallenge(0,true);
	}
	
	/**
		Controlla se ci sono già dei dati a proposito di una partita iniziata.
	*/
	private void CheckCurrentLevelState() {
		// canContinue is true when the saved level is not 1, or when it is 1 but a saved level
		// state exists. Example: level 1 with an empty state leaves Continue disabled; level 3
		// enables it whatever the state holds.
		canContinue=false;
		currentLevelState=systemaScript.ppScript.GetString("state_level_0",false);
		currentLevel=systemaScript.ppScript.GetInt("current_level_0",false);
		if(currentLevelState==string.Empty) {
			guiControllerScript.SetButtonCollider("ContinueButton",false);
		}
		if(currentLevel!=1) {
			guiControllerScript.SetButtonCollider("ContinueButton",true);
			canContinue=true;
		}
		else {
			if(currentLevelState!=string.Empty) {
				guiControllerScript.SetButtonCollider("ContinueButton",true);
				canContinue=true;
			}
		}
	}
	
	/**
		aggiorna il controller dell'input.
	*/
	private void Update() {
		// Run must come first so clickedButton reflects this frame's input before it is checked.
		inputControllerScript.Run();
		if(inputControllerScript.clickedButton!=null) {
			CheckInput();
		}
	}
	
	/**
		Attraverso il controller dell'input capisce quale bottone è stato cliccato
	 	ed effettua le relative azioni.
	*/
	private void CheckInput() {
		// Every click hides the challenge list GUI; only ManageFriendsPanel and
		// ManageChallengePanel turn it back on, so panels reached any other way show no list.
		challengeGUIScript.enabled=false;
		if(guiControllerScript.currentOpenPanel=="LoginPanel") {
			if(inputControllerScript.clickedButton.name=="SkipLoginButton") {
				if(!buttonAlreadyClicked) {
					// The flag is raised and dropped around the panel switch, so it only blocks
					// other handlers during this call.
					buttonAlreadyClicked=true;
					guiControllerScript.ActivateOnlyOnePanel("StartPanel");
					buttonAlreadyClicked=false;
				}
			}
		}
		else if(guiControllerScript.currentOpenPanel=="StartPanel") {
			if(inputControllerScript.clickedButton.name=="SettingsButton") {
				if(!buttonAlreadyClicked) {
					buttonAlreadyClicked=true;
					guiControllerScript.ActivateOnlyOnePanel("SettingsPanel");
					buttonAlreadyClicked=false;
				}
			}
			else if(inputControllerScript.clickedButton.name=="PlayButton") {
				if(!buttonAlreadyClicked) {
					buttonAlreadyClicked=true;
					guiControllerScript.ActivateOnlyOnePanel("PlayPanel");
					buttonAlreadyClicked=false;
				}
			}
			else if(inputControllerScript.clickedButton.name=="ChallengeButton") 
			{
				if(!buttonAlreadyClicked)
				{
					buttonAlreadyClicked=true;
					guiControllerScript.ActivateOnlyOnePanel("ChallengePanel");
					// Opening the challenge area always starts on the fast tab.
					gameModeType=GameModeType.fast;					
					ManageChallengePanel();
					buttonAlreadyClicked=false;
				}
			}
			else if(inputControllerScript.clickedButton.name=="TruckoTruck") {
				// The flag is not raised here; WaitForTruckAnimation raises it as its first steps,
				// which then blocks every guarded button until the scene changes.
				if(!buttonAlreadyClicked) {
					guiControllerScript.SetPanel("StartPanel", false);
					StartCoroutine("WaitForTruckAnimation", "001");
				}
			}
		}
		else if(guiControllerScript.currentOpenPanel=="PlayPanel") {
			if(inputControllerScript.clickedButton.name=="StartMenuButton") {
				if(!buttonAlreadyClicked) {
					ManageGenericButton("StartPanel");
				}
			}
			else if(inputControllerScript.clickedButton.name=="NewGameButton") {
				if(!buttonAlreadyClicked) {
					buttonAlreadyClicked=true;
					// With saved progress, a confirmation popup is shown and buttonAlreadyClicked
					// stays true; the popup's Yes, No and Close handlers do not check the flag and
					// reset it themselves.
					if(canContinue) {
						guiControllerScript.ActivateOnlyOnePanel("PopupPanel");
						guiControllerScript.SetButton("NoButton",true);
						guiControllerScript.SetButton("YesButton",true);
						guiControllerScript.SetButton("CloseButton",false);
						guiControllerScript.SetLabel("PopupTextLabel",systemaScript.langScript.Translate("popup_already_playing"));
					}
					else {
						// Without saved progress the stats are reset at once and the player goes
						// straight to choosing a difficulty.
						ResetCurrentStats();
						guiControllerScript.ActivateOnlyOnePanel("DifficultyPanel");
						buttonAlreadyClicked=false;
					}
				}
			}
			else if(inputControllerScript.clickedButton.name=="ContinueButton") {
				if(!buttonAlreadyClicked) {							
					StartCoroutine("WaitForTruckAnimation", "Game");
				}
			}
			else if(inputControllerScript.clickedButton.name=="PurchaseButton") {
				buttonAlreadyClicked=true;
				// The store opens only when the product list has at least one entry; otherwise a
				// no-connection popup with just a Close button is shown.
				if(systemaScript.inappProds!=null && systemaScript.inappProds.Count>0) {
					inappPurchaseScript.SetProductsList();
					guiControllerScript.ActivateOnlyOnePanel("PurchasePanel");
					guiControllerScript.SetButton("NoButton",false);
					guiControllerScript.SetButton("YesButton",false);
					guiControllerScript.SetButton("CloseButton",true);
					buttonAlreadyClicked=false;
				}
				else {
					guiControllerScript.ActivateOnlyOnePanel("PopupPanel");
					guiControllerScript.SetButton("NoButton",false);
					guiControllerScript.SetButton("YesButton",false);
					guiControllerScript.SetButton("CloseButton",true);
					guiControllerScript.SetLabel("PopupTextLabel",systemaScript.langScript.Translate("popup_no_connection"));
				}
			}
			else if(inputControllerScript.clickedButton.name=="MoreGamesButton") {
				if(!buttonAlreadyClicked) {
					systemaScript.MoreGamesOpen();
				}
			}
		}
		else if(guiControllerScript.currentOpenPanel=="SettingsPanel") {
			if(inputControllerScript.clickedButton.name=="StartMenuButton") {
				if(!buttonAlreadyClicked) {
					ManageGenericButton("StartPanel");
				}
			}
			else if(inputControllerScript.clickedButton.name=="TutorialButton") {
				// The tutorial switch flips on each click, and the new value is shown on the
				// toggle and written to preferences right away.
				tutorialValue=!tutorialValue;
				guiControllerScript.tutorialButton.value=tutorialValue;
				systemaScript.ppScript.SetBool("tutorial",tutorialValue,true,false);
			}
			else if(inputControllerScript.clickedButton.name=="CreditsButton") {
				guiControllerScript.ActivateOnlyOnePanel("CreditsPanel");
			}
			else if(inputControllerScript.clickedButton.name=="LanguageButton") {
				// The GUI picks the next language, the language helper is switched to it, and all
				// labels are retranslated so the menu updates without reloading.
				string lang=guiControllerScript.NextLanguage();
				systemaScript.langScript.SetLanguage(lang);
				TranslateAllLabels();
			}
			else if(inputControllerScript.clickedButton.name=="MusicButton") {
				audioScript.ChangeAudio(AudioType.MUSIC,false);
				guiControllerScript.ChangeAudioIcon(AudioType.MUSIC,audioScript.GetAudioValue(AudioType.MUSIC));
			}
			else if(inputControllerScript.clickedButton.name=="SoundButton") {
				audioScript.ChangeAudio(AudioType.GAMEPLAY,false);
				guiControllerScript.ChangeAudioIcon(AudioType.GAMEPLAY,audioScript.GetAudioValue(AudioType.GAMEPLAY));
			}
		}
		else if(guiControllerScript.currentOpenPanel=="PurchasePanel") {
			// Purchase buttons are handled first; the back button check below does not depend on
			// whether a purchase started.
			CheckInappPurchaseInput();
			if(inputControllerScript.clickedButton.name=="PlayMenuButton") {
				if(!buttonAlreadyClicked) {
					ManageGenericButton("PlayPanel");
				}
			}
		}
		else if(guiControllerScript.currentOpenPanel=="DifficultyPanel") {
			if(inputControllerScript.clickedButton.name=="PlayMenuButton") {
				if(!buttonAlreadyClicked) {
					ManageGenericButton("PlayPanel");
				}
			}			
			else if(inputControllerScript.clickedButton.name=="EasyButton") {
				if(!buttonAlreadyClicked) {
					// Each difficulty button stores its level (1 easy, 2 normal, 3 hard) and the
					// single-player mode before the truck animation loads the game scene.
					systemaScript.ppScript.SetInt("difficulty_0",1,false,false);
					systemaScript.ppScript.SetInt("game_mode",(int)GameModeType.single,false,false);
					StartCoroutine("WaitForTruckAnimation","Game");
				}
			}
			else if(inputControllerScript.clickedButton.name=="NormalButton") {
				if(!buttonAlreadyClicked) {
					systemaScript.ppScript.SetInt("difficulty_0",2,false,false);
					systemaScript.ppScript.SetInt("game_mode",(int)GameModeType.single,false,false);
					StartCoroutine("WaitForTruckAnimation","Game");
				}
			}
			else if(inputControllerScript.clickedButton.name=="HardButton") {
				if(!buttonAlreadyClicked) {
					systemaScript.ppScript.SetInt("difficulty_0",3,false,false);
					systemaScript.ppScript.SetInt("game_mode",(int)GameModeType.single,false,false);
					StartCoroutine("WaitForTruckAnimation","Game");
				}
			}
		}
		else if(guiControllerScript.currentOpenPanel=="CreditsPanel") {
			if(inputControllerScript.clickedButton.name=="SettingsMenuButton") {
				guiControllerScript.ActivateOnlyOnePanel("SettingsPanel");
			}
		}
		else if(guiControllerScript.currentOpenPanel=="PopupPanel") {
			if(inputControllerScript.clickedButton.name=="YesButton") {
				// Confirming a new game wipes the saved progress, which is what turns Continue off
				// the next time the menu checks it.
				ResetCurrentStats();
				guiControllerScript.ActivateOnlyOnePanel("DifficultyPanel");
				buttonAlreadyClicked=false;
			}
			else if(inputControllerScript.clickedButton.name=="NoButton") {
				guiControllerScript.ActivateOnlyOnePanel("PlayPanel");
				buttonAlreadyClicked=false;
			}
			else if(inputControllerScript.clickedButton.name=="CloseButton") {
				// Close returns to whichever panel the GUI recorded as previous, so the same popup
				// serves both the play and store flows.
				ManageGenericButton(guiControllerScript.previousPanel);
				buttonAlreadyClicked=false;
			}
		}
		else if(guiControllerScript.currentOpenPanel=="ChallengePanel" || 
			    guiControllerScript.currentOpenPanel=="ChallengePresent" || 
		        guiControllerScript.currentOpenPanel=="ChallengeList")
		{
			if(inputControllerScript.clickedButton.name=="StartMenuButton") {
				if(!buttonAlreadyClicked) {
					ManageGenericButton("StartPanel");
				}
			}
			else if(inputControllerScript.clickedButton.name=="Tab-Fast") 
			{
				gameModeType=GameModeType.fast;
				ManageChallengePanel();
				buttonAlreadyClicked=false;
			}
			else if(inputControllerScript.clickedButton.name=="Tab-Super") 
			{
				gameModeType=GameModeType.super;
				ManageChallengePanel();
				buttonAlreadyClicked=false;			
			}
			else if(inputControllerScript.clickedButton.name=="NewChallengeButton") 
			{
				// Entering the friend list enables the challenge GUI with the friend list through
				// ManageFriendsPanel after the panel switch.
				buttonAlreadyClicked=true;
				guiControllerScript.ActivateOnlyOnePanel("ChooseFriendPanel");
				buttonAlreadyClicked=false;
				ManageFriendsPanel();
			}
			else if(inputControllerScript.clickedButton.name=="ContinueChallengeButton") 
			{
				Debug.Log("Continua una sfida in corso di tipo " + gameModeType);
			}
			else if(inputControllerScript.clickedButton.name=="GiveUpChallengeButton") 
			{
				Debug.Log("Abbandonata una sfida di tipo " + gameModeType);
			}
		}
		else if(guiControllerScript.currentOpenPanel=="ChooseFriendPanel") 
		{
			if(inputControllerScript.clickedButton.name=="ChallengeMenuButton") 
			{
				if(!buttonAlreadyClicked) 
				{
					ManageGenericButton("ChallengePanel");
					gameModeType=GameModeType.fast;
					ManageChallengePanel();
				}
			}
			else if(inputControllerScript.clickedButton.name=="RandomFriendButton") 
			{
				if(!buttonAlreadyClicked) {
					buttonAlreadyClicked=true;
					guiControllerScript.ActivateOnlyOnePanel("DifficultyLaunchChallengePanel");
					buttonAlreadyClicked=false;
				}
			}
		}
		else if(guiControllerScript.currentOpenPanel=="DifficultyLaunchChallengePanel") 
		{
			if(inputControllerScript.clickedButton.name=="ChooseFriendMenuButton") 
			{
				if(!buttonAlreadyClicked) 
				{
					ManageGenericButton("ChooseFriendPanel");
					// Going back to the friend list resets the level count to its default of 3
					// before the list is shown again.
					ManageNumLevelChallenge(0,true);
					ManageFriendsPanel();
				}
			}
			else if(inputControllerScript.clickedButton.name=="NumLevelLeftArrow") 
			{
				if(!buttonAlreadyClicked) 
				{
					// The arrows step the index by -1 or +1, and ManageNumLevelChallenge wraps it
					// around the three values.
					ManageNumLevelChallenge(-1);
				}
			}
			else if(inputControllerScript.clickedButton.name=="NumLevelRightArrow") 
			{
				if(!buttonAlreadyClicked) 
				{
					ManageNumLevelChallenge(1);
				}
			}	
			else if(inputControllerScript.clickedButton.name=="EasyButton") 
			{
				if(!buttonAlreadyClicked) 
				{
					Debug.Log("CHALLENGE: easy");
				}
			}
			else if(inputControllerScript.clickedButton.name=="NormalButton") 
			{
				if(!buttonAlreadyClicked) 
				{
					Debug.Log("CHALLENGE: normal");
				}
			}
			else if(inputControllerScript.clickedButton.name=="HardButton") 
			{
				if(!buttonAlreadyClicked) 
				{
					Debug.Log("CHALLENGE: hard");
				}
			}
		}
		else if(guiControllerScript.currentOpenPanel=="SummaryChallengePanel") 
		{
			if(inputControllerScript.clickedButton.name=="ChallengeMenuButton") 
			{
				if(!buttonAlreadyClicked) 
				{
					ManageGenericButton("ChallengePanel");
					gameModeType=GameModeType.fast;
					ManageChallengePanel();
				}
			}
			else if(inputControllerScript.clickedButton.name=="AcceptChallengeButton") 
			{
				if(!buttonAlreadyClicked) 
				{
					buttonAlreadyClicked=true;
					guiControllerScript.ActivateOnlyOnePanel("DifficultyAcceptChallengePanel");
					buttonAlreadyClicked=false;
				}
			}	
		}
		else if(guiControllerScript.currentOpenPanel=="DifficultyAcceptChallengePanel") 
		{
			if(inputControllerScript.clickedButton.name=="ChallengeMenuButton") 
			{
				if(!buttonAlreadyClicked) 
				{
					ManageGenericButton("ChallengePanel");
					gameModeType=GameModeType.fast;
					ManageChallengePanel();
				}
			}
			else if(inputControllerScript.clickedButton.name=="EasyButton") 
			{
				if(!buttonAlreadyClicked) 
				{
					Debug.Log("CHALLENGE: easy");
				}
			}
			else if(inputControllerScript.clickedButton.name=="NormalButton") 
			{
				if(!buttonAlreadyClicked) 
				{
					Debug.Log("CHALLENGE: normal");
				}
			}
			else if(inputControllerScript.clickedButton.name=="HardButton") 
			{
				if(!buttonAlreadyClicked) 
				{
					Debug.Log("CHALLENGE: hard");
				}
			}
		}	
	}
	
	/**
		Usato per modificare il valore numerico delle sfide.
	*/
	private void ManageNumLevelChallenge(int increment=0, bool setDefaultValue=false) 
	{
		// The selectable counts are 1, 3 and 5; the stored index picks one and its text goes to
		// the label.
		int[] possibleNums=new int[3];
		possibleNums[0]=1;
		possibleNums[1]=3;
		possibleNums[2]=5;
		// setDefaultValue ignores increment and selects index 1, the value 3.
		if(setDefaultValue) 
		{
			numLevelChallengeIndex=1;
		}
		else 
		{
			numLevelChallengeIndex+=increment;
			// The index wraps at both ends. Example: index 2 plus 1 gives 3, which becomes 0 and
			// shows 1; index 0 minus 1 gives -1, which becomes 2 and shows 5.
			if(numLevelChallengeIndex>2) 
			{
				numLevelChallengeIndex=0;
			}
			else if(numLevelChallengeIndex<0) 
			{
				numLevelChallengeIndex=2;
			}
		}
		guiControllerScript.SetLabel("NumLevelValueLabel",possibleNums[numLevelChallengeIndex].ToString());
	}
			
	/**
		Gestisce il comportamento dei bottoni che prevedono un panel di destinazione determinato.
	*/	
	private void ManageGenericButton(string panelToOpen) 
	{
		// Shared by every button that only opens a fixed panel; the flag is true only for the
		// duration of the switch.
		buttonAlreadyClicked=true;
		guiControllerScript.ActivateOnlyOnePanel(panelToOpen);
		buttonAlreadyClicked=false;	
	}
	
	/**
		Carica nell'interfaccia grafica la lista degli amici.
	*/	
	private void ManageFriendsPanel() {
		// The challenge GUI draws the list named by nameList, here the friend list.
		challengeGUIScript.enabled=true;
		challengeGUIScript.nameList="friend";
	}
	
	/**
		Carica nell'interfaccia grafica la lista delle sfide.
	*/	
	private void ManageChallengePanel() 
	{
		// challengePresent is derived from the length of this string and decides whether the
		// present-challenge panel or the list panel is shown.
		string challengePrefString=string.Empty;
		bool challengePresent=(challengePrefString.Length>0);
		guiControllerScript.SetPanel("ChallengePresent",challengePresent);
		guiControllerScript.SetPanel("ChallengeList",!challengePresent);
		guiControllerScript.SetButton("NewChallengeButton",!challengePresent);
		challengeGUIScript.enabled=!challengePresent;
		// The list name carries the mode's integer value, so each mode tab shows its own challenge
		// list.
		challengeGUIScript.nameList="challenge_"+(int)gameModeType;
		if(challengePresent) 
		{
			guiControllerScript.SetLabel("AlreadyChallengeLabel",systemaScript.langScript.Translate("challenge_present_type_"+(int)gameModeType));
		}

		// Runs after the earlier SetButton call, so the mode alone decides the New Challenge
		// button: shown on the fast tab, hidden on the super tab.
		if(gameModeType==GameModeType.fast) 
		{
			guiControllerScript.SetButton("NewChallengeButton",true);
		}
		else 
		{
			guiControllerScript.SetButton("NewChallengeButton",false);
		}
	}
		
	/**
		Controlla quale acquisto è stato cliccato all'interno del InAppPurchases (se nessuno, visualizza
	 	un popup d'alert e non procede).
	*/
	private void CheckInappPurchaseInput() {
		// Stays false unless a purchase button was clicked and its product is missing, so clicks
		// on other buttons never raise the popup.
		bool popup=false;
		if(inputControllerScript.clickedButton.name=="LifeX1") {
			// Each button maps to a fixed product position (LifeX1 to 0, LifeX3 to 1, LifeX5 to 2,
			// OldLadyX3 to 3, WipX3 to 4), and the length check keeps the index inside the loaded
			// product array.
			if(systemaScript.inappProds!=null && inappPurchaseScript.inappProdArray.Length>0) {
				// The purchase result arrives later through InAppProductsBoughtCallBack, which
				// matches the product id back to the same positions.
				systemaScript.InAppBuyProduct(inappPurchaseScript.inappProdArray[0].id,gameObject);
			}
			else {
				popup=true;
			}
		}
		else if(inputControllerScript.clickedButton.name=="LifeX3") {
			if(systemaScript.inappProds!=null && inappPurchaseScript.inappProdArray.Length>1) {
				systemaScript.InAppBuyProduct(inappPurchaseScript.inappProdArray[1].id,gameObject);
			}
			else {
				popup=true;
			}
		}
		else if(inputControllerScript.clickedButton.name=="LifeX5") {
			if(systemaScript.inappProds!=null && inappPurchaseScript.inappProdArray.Length>2) {
				systemaScript.inapp.BuyProduct(inappPurchaseScript.inappProdArray[2].id,gameObject);
			}
			else {
				popup=true;
			}
		}
		else if(inputControllerScript.clickedButton.name=="OldLadyX3") {
			if(systemaScript.inappProds!=null && inappPurchaseScript.inappProdArray.Length>3) {
				systemaScript.inapp.BuyProduct(inappPurchaseScript.inappProdArray[3].id,gameObject);
			}
			else {
				popup=true;
			}
		}
		else if(inputControllerScript.clickedButton.name=="WipX3") {
			if(systemaScript.inappProds!=null && inappPurchaseScript.inappProdArray.Length>4) {
				systemaScript.inapp.BuyProduct(inappPurchaseScript.inappProdArray[4].id,gameObject);
			}
			else {
				popup=true;
			}
		}
		
		if(popup) {
			// The popup is shown by toggling the two panels directly, with only the Close button
			// enabled.
			guiControllerScript.SetPanel("PopupPanel",true);
			guiControllerScript.SetPanel("PurchasePanel",false);
			guiControllerScript.SetButton("CloseButton",true);
			guiControllerScript.SetLabel("PopupTextLabel",systemaScript.langScript.Translate("popup_no_connection"));
		}
	}
	
	/**
		Sgancia i camion e ne lancia uno in avanti per dare l'effetto di scena in movimento.
	*/
	private IEnumerator WaitForTruckAnimation(string scene) {
		// Hides the menus that lead here so nothing stays on screen during the animation.
		guiControllerScript.SetPanel("PlayPanel",false);
		guiControllerScript.SetPanel("DifficultyPanel",false);
		// Stays true until the scene changes, so guarded buttons can no longer start a second
		// animation or scene load.
		buttonAlreadyClicked=true;
		// Truck 1 drives to 0.7 units short of the end marker, the same spacing as at the start
		// line, so it stops behind truck 0.
		Vector3 destination=truckEnd-new Vector3(0.7f,0,0);
		trucksController[1].MoveForward(destination,false);
		while(true) {
			// The position is polled every 0.2 seconds; once truck 1 reaches the destination
			// exactly, both trucks explode and the loop ends.
			if(trucksController[1].transform.position==destination) {
				for(int i=0; i<numTrucksStart; i++) {
					trucksController[i].Explosion(2); 
				}
				break;
			}
			yield return new WaitForSeconds(0.2f);
		}
		// One more second lets the explosions play before the scene is loaded.
		yield return new WaitForSeconds(1.0f);
		PlayGame(scene);
	}
	
	
	/**
		Invocata dal plugin di FB alla risposta della richiesta di login.
	*/
	public void FacebookLoginSuccess(string[] result) {
		// The login result is stored on the login helper first, then its Login coroutine is
		// started on this component, so it runs only while this object is alive.
		systemaScript.loginScript.SetCurrentUser(result);
		StartCoroutine(systemaScript.loginScript.Login());
	}
	
	
	/**
		Invoca il save degli audio e fa partire la scena selezionata.
	*/
	private void PlayGame(string scene) {
		// Audio settings are saved before the scene load, so the next scene reads the values
		// chosen in this menu.
		audioScript.SaveAudioValues();
		systemaScript.sysGui.LoadScene(scene);
	}
	
	/**
		Setta i valori base dei PlayerPrefs.
	*/
	private void ResetCurrentStats() {
		// Writes the fresh-game defaults: empty level state, 3 lives, level 1, difficulty 1, and
		// zero score, stars, road objects used and play time. The difficulty buttons overwrite
		// difficulty_0 right after.
		systemaScript.ppScript.SetString("state_level_0",string.Empty,true,false);
		systemaScript.ppScript.SetInt("lifecount_0",3,true,false);
		systemaScript.ppScript.SetInt("current_level_0",1,true,false);
		systemaScript.ppScript.SetInt("difficulty_0",1,true,false);
		systemaScript.ppScript.SetInt("final_score_0",0,true,false);
		systemaScript.ppScript.SetInt("total_stars_0",0,true,false);
		systemaScript.ppScript.SetInt("num_road_objects_used_0",0,true,false);
		systemaScript.ppScript.SetFloat("total_time_played_0",0,true,false);
	}
	
	/**
		Mostra il pannello di login o quello del profilo a seconda del login o no.
	*/
	private void SetLoggedWindow(bool state) {
		// The login and profile windows are always set to opposite states.
		NGUITools.SetActive(guiControllerScript.loginWindow,!state);
		NGUITools.SetActive(guiControllerScript.loggedWindow,state);		
	}
	
	/**
		Riassegna il testo tradotto alle label.
	*/
	public void TranslateAllLabels() 
	{
		// Public so it can be called from outside as well as from Start and the language button;
		// each label is set from its translation key.
		guiControllerScript.SetLabel("NewGameLabel",systemaScript.langScript.Translate("new_game"));
		guiControllerScript.SetLabel("MoreGamesLabel",systemaScript.langScript.Translate("more_games"));
		guiControllerScript.SetLabel("ContinueLabel",systemaScript.langScript.Translate("continue"));
		guiControllerScript.SetLabel("HardLabel",systemaScript.langScript.Translate("hard"));
		guiControllerScript.SetLabel("EasyLabel",systemaScript.langScript.Translate("easy"));
		guiControllerScript.SetLabel("NormalLabel",systemaScript.langScript.Translate("normal"));

		guiControllerScript.SetLabel("PlayLabel",systemaScript.langScript.Translate("play"));
		
		guiControllerScript.SetLabel("TutorialButtonLabel",systemaScript.langScript.Translate("tutorial"));
		guiControllerScript.SetLabel("SettingsLabel",systemaScript.langScript.Translate("settings"));
		
		guiControllerScript.SetLabel("CreditsTitleLabel",systemaScript.langScript.Translate("credits"));

		guiControllerScript.SetLabel("PopupLabel",systemaScript.langScript.Translate("popup_alert"));
		guiControllerScript.SetLabel("StoreLabel",systemaScript.langScript.Translate("store"));
	}
	
	
	/**
		Invocata dal servizio di InAppPurchaise alla risposta dell'acquisto; suddivisa in vita, vecchiette e lavoratori.
	*/
	public void InAppProductsBoughtCallBack(UM_PurchaseResult result) 
	{
		// Index 0 of this array is used for purchase position 3 and index 1 for position 4.
		string[] prefsArray=new string[2] { "num_vecchie", "num_lavori" };
		if(result.isSuccess) {
			// The bought product id is compared with every loaded product, and each matching
			// position grants its reward.
			for(int i=0; i<inappPurchaseScript.inappProdArray.Length; i++) {
				if(result.product.id==inappPurchaseScript.inappProdArray[i].id) {
					Debug.Log("Acquistato " + result.product.id);
					if(i==3 || i==4) {
						// Purchase indices 3 and 4 map to "num_vecchie" and "num_lavori" through
						// prefsArray[i-3]; both are packs of 3.
						int numCollectable=systemaScript.ppScript.GetInt(prefsArray[i-3],false);
						systemaScript.ppScript.SetInt(prefsArray[i-3],numCollectable+3,true,false);
					}
					else if(i<3) {
						// Positions 0, 1 and 2 add 1 plus twice the index lives: 1, 3 and 5.
						// Example: 3 stored lives plus the LifeX5 product at position 2 saves 8.
						numLives=systemaScript.ppScript.GetInt("lifecount_0",false);
						systemaScript.ppScript.SetInt("lifecount_0",numLives+(1+2*i),true,false);
					}
				}
			}
		}
		else {
			Debug.LogWarning("Acquisto non andato a buon fine!!");
		}
	}		
}
