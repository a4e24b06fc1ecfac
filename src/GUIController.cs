/*
 * Looks up the NGUI panels, buttons and labels of one scene by name and then shows, hides and
 * restyles them on request. The constructor chooses the start-scene set (scene 0) or the
 * game-scene set (scene 1) and fills panelsList and buttonList. Labels under those panels go into
 * a name-keyed hashtable for SetLabel. Later calls to SetPanel, SetButton and ActivateOnlyOnePanel
 * search these lists by GameObject name and act on the first match. The game scene also wires
 * numbered road-object buttons, stars, tutorial sprites and arrows into parallel arrays that share
 * one index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIController {

	//Buttons
	private GameObject nextLevelButton;
	private GameObject restartLevelButton;
	private GameObject pauseRestartLevelButton;
	private GameObject pauseButton;
	
	private GameObject challengeAFriendButton;
	private GameObject continueButton;
	private GameObject yesButton;
	private GameObject noButton;
	private GameObject closeButton;
	private GameObject newChallengeButton;
    private GameObject acceptChallengeButton;
    private GameObject revengeChallengeButton;
    private GameObject shareChallengeButton;

    /// <summary>
    /// Total child count of ButtonPanel's ContainerLeft and ContainerRight. It is set only by
    /// LoadGamePanels and sizes every road-object array.
    /// </summary>
    public int numButtons;
	
	public UILabel[] roadObjectGuiLabels;
	public Animator[] roadObjectGuiAnimator;
	public UIButton[] roadObjectGuiButton;
    /// <summary>
    /// One entry per road-object button, in index order, with name holding the index as a string.
    /// SetRoadObjectButtonWidget uses it.
    /// </summary>
    List<ButtonWidget> roadObjectButtonsWidgets;
	
	public GameObject[] stars, ywaStars;
    private Transform[] jerrySprites;
    public Transform[] soundButton;
    public Transform[] musicButton;

    public UIToggle tutorialButton;
	
	public UISprite[] flagsArray;
	/// <summary>
	/// Written by SetPanel (only when showing a panel) and by ActivateOnlyOnePanel; the old value
	/// moves into previousPanel.
	/// </summary>
	public string currentOpenPanel;
	public string previousPanel;

	//Labels
	public UILabel levelNameLabel;
	public UILabel endPanelLevelNameLabel;
    public UILabel gameOverPanelLevelNameLabel;
    public UILabel pauseHeaderLabel;
	public UILabel scoreLabel;
	public UILabel lifeLabel;
	public UILabel gameMultiplierLabel;
	public UILabel endLevelScoreLabel;
	public UILabel finalScoreLabel;
    public UILabel gameOverScoreLabel;
	public UILabel iQScoreLabel;
    public UILabel gameOverIQScoreLabel;
	public UILabel endPanelmultiplierLabel;
    /// <summary>
    /// Maps a label's GameObject name (suffixed when the name repeats) to its UILabel.
    /// CreateLabelsHash fills it and SetLabel reads it.
    /// </summary>
    private Hashtable labelsHash = new Hashtable();

	//Panels
	public Transform loginPanel;
	public Transform youMustLoginPanel;
	public Transform buttonPanel;
	public Transform endPanel;
    public Transform infoPanel;
	public Transform pausePanel;
	public Transform gameOverPanel;
    public Transform buyLivesPanel;
    public Transform socialPanel;
    public Transform difficultyPanel;
    public Transform playPanel;
	public Transform startPanel;
	public Transform settingsPanel;
    public Transform popupPanel;
    public Transform purchasePanel;
    public Transform difficultyLaunchChallengePanel;
    public Transform difficultyAcceptChallengePanel;
    public Transform chooseFriendPanel;
    public Transform tutorialPanel;
    public Transform wipPopupPanel;
    public Transform olPopupPanel;
    public Transform ywaPanel;
    public Transform sadnessPanel;
    public Transform creditsPanel;
    public Transform challengePanel;
    public Transform challengePresentPanel;
    public Transform challengeListPanel;
    public Transform summaryChallengePanel;

	/// <summary>
	/// Searched by GameObject name in SetPanel and ActivateOnlyOnePanel, so panel names must differ
	/// for each to be reachable.
	/// </summary>
	private List<Transform> panelsList;
    private List<Transform> buttonList;

	public GameObject endLight, endYWALight;
	
	public GameObject levelName;
	public GameObject challengeSuccess;
	
    public GameObject loginWindow;
    public GameObject loggedWindow;

    private GameObject[] ArrowTutorialSprites;
    public GameObject backgroundButtonPanel;
	
	/// <summary>
	/// Scene 0 loads the start-menu objects and scene 1 the in-game objects. Any other value leaves
	/// both lists empty, so later SetPanel and SetButton calls only log warnings.
	/// </summary>
	public GUIController (int scene) {
		
		panelsList = new List<Transform>();
        buttonList = new List<Transform>();
        roadObjectButtonsWidgets = new List<ButtonWidget>();

        switch (scene) {
			case 0:
				LoadStartPanels();
				break;
			case 1:
				LoadGamePanels();
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// GameObject.Find only returns active objects, so every panel named here must be active in the
	/// scene when this runs, or the .transform access throws.
	/// </summary>
	public void LoadStartPanels(){
		
		loginPanel = GameObject.Find("LoginPanel").transform;
        playPanel = GameObject.Find("PlayPanel").transform;
		difficultyPanel = GameObject.Find("DifficultyPanel").transform;
		startPanel = GameObject.Find("StartPanel").transform;
		settingsPanel = GameObject.Find("SettingsPanel").transform;
        popupPanel = GameObject.Find("PopupPanel").transform;
        purchasePanel = GameObject.Find("PurchasePanel").transform;
        creditsPanel = GameObject.Find("CreditsPanel").transform;
        challengePanel = GameObject.Find("ChallengePanel").transform;
        // Transform.Find takes a path relative to challengePanel and also reaches inactive
        // children.
        challengePresentPanel = challengePanel.Find("ChallengeWindow/ChallengePresent");
        challengeListPanel = challengePanel.Find("ChallengeWindow/ChallengeList");

        tutorialButton = GameObject.Find("TutorialButton").GetComponent<UIToggle>();

        newChallengeButton = GameObject.Find("NewChallengeButton");
		flagsArray = GameObject.Find("SettingsPanel/SettingsWindow/Sprite/LanguageButton/Flags").GetComponentsInChildren<UISprite>();
        continueButton = GameObject.Find("ContinueButton");
        // Child 0 and child 1 of the button are the two icon states that ChangeAudioIcon switches
        // between.
        soundButton = new Transform[2] { GameObject.Find("SettingsWindow/Sprite/SoundButton").transform.GetChild(0), GameObject.Find("SettingsWindow/Sprite/SoundButton").transform.GetChild(1) };
        musicButton = new Transform[2] { GameObject.Find("SettingsWindow/Sprite/MusicButton").transform.GetChild(0), GameObject.Find("SettingsWindow/Sprite/MusicButton").transform.GetChild(1) };
        closeButton = popupPanel.Find("PopupWindow/CloseButton").gameObject;
        noButton = popupPanel.Find("PopupWindow/NoButton").gameObject;
		yesButton = popupPanel.Find("PopupWindow/YesButton").gameObject;
        loginWindow = GameObject.Find("LoginWindow");
        loggedWindow = GameObject.Find("LoggedWindow");
        chooseFriendPanel = GameObject.Find("ChooseFriendPanel").transform;
        difficultyLaunchChallengePanel = GameObject.Find("DifficultyLaunchChallengePanel").transform;
        difficultyAcceptChallengePanel = GameObject.Find("DifficultyAcceptChallengePanel").transform;
        summaryChallengePanel = GameObject.Find("SummaryChallengePanel").transform;
        acceptChallengeButton = summaryChallengePanel.Find("SummaryWindow/Sprite/AcceptChallengeButton").gameObject;
        revengeChallengeButton = summaryChallengePanel.Find("SummaryWindow/Sprite/RevengeChallengeButton").gameObject;
        shareChallengeButton = summaryChallengePanel.Find("SummaryWindow/Sprite/ShareChallengeButton").gameObject;

        // Looked up under loginPanel rather than globally, then listed as its own panel so
        // SetPanel can toggle it by name.
        youMustLoginPanel = loginPanel.Find("YouMustLoginPanel");
		panelsList.Add(loginPanel);
        panelsList.Add(youMustLoginPanel);

        panelsList.Add(difficultyLaunchChallengePanel);
        panelsList.Add(difficultyAcceptChallengePanel);
        panelsList.Add(chooseFriendPanel);
        panelsList.Add(summaryChallengePanel);

		panelsList.Add(playPanel);
		panelsList.Add(difficultyPanel);
		panelsList.Add(startPanel);
		panelsList.Add(settingsPanel);
        panelsList.Add(creditsPanel);
        panelsList.Add(challengePanel);
        panelsList.Add(challengePresentPanel);
        panelsList.Add(challengeListPanel);
        panelsList.Add(popupPanel);
        panelsList.Add(purchasePanel);

        // Registered by GameObject name so SetButton and SetButtonCollider can find them; the name
        // must match the scene object exactly.
        buttonList.Add(newChallengeButton.transform);
        buttonList.Add(continueButton.transform);
        buttonList.Add(closeButton.transform);
        buttonList.Add(yesButton.transform);
        buttonList.Add(noButton.transform);
        buttonList.Add(acceptChallengeButton.transform);
        buttonList.Add(revengeChallengeButton.transform);
        buttonList.Add(shareChallengeButton.transform);

        // Must run after panelsList is complete, because only labels under listed panels become
        // reachable through SetLabel.
        CreateLabelsHash();
	}

    /// <summary>
    /// A missing key makes the Hashtable return null, so the text assignment throws
    /// NullReferenceException. InappPurchase relies on this by catching it for labels absent from a
    /// scene.
    /// </summary>
    public void SetLabel(string labelName, string value) {
        UILabel label = (UILabel)labelsHash[labelName];
        label.text = value;
    }

    /// <summary>
    /// Walks every listed panel with GetComponentsInChildren, which skips labels on inactive
    /// children, and registers each label under its object name.
    /// </summary>
    void CreateLabelsHash() {
        foreach (Transform panel in panelsList) {
            UILabel[] labels = panel.GetComponentsInChildren<UILabel>();

            for (int i = 0; i < labels.Length; i++) {
                string labelName = labels[i].transform.name;

                // Repeated names get the label's index within the current panel appended. For
                // example, two labels called "Title" at positions 0 and 3 of one panel become
                // "Title" and "Title3".
                if (labelsHash.ContainsKey(labelName))
                    labelName += i.ToString();

                // If the suffixed name is also taken, the label registered first keeps it.
                if (!labelsHash.ContainsKey(labelName))
                    labelsHash.Add(labelName, labels[i]);
            }
        }
    }
	
	/// <summary>
	/// Expects the game scene's panels to be active while it runs. After filling panelsList it
	/// builds the label hash, then binds specific labels, buttons, stars and the numbered
	/// road-object buttons.
	/// </summary>
	public void LoadGamePanels(){
		
		// Three star slots each for the end panel and the win-all panel, filled in the loop
		// further down.
		stars = new GameObject[3];
        ywaStars = new GameObject[3];
        
        buttonPanel = GameObject.Find("ButtonPanel").transform;
		endPanel = GameObject.Find("EndPanel").transform;
        gameOverPanel = GameObject.Find("GameOverPanel").transform;
        infoPanel = GameObject.Find("InfoPanel").transform;
        pausePanel = GameObject.Find("PausePanel").transform;
        tutorialPanel = GameObject.Find("TutorialPanel").transform;

        // Both sit inside the game-over window and are registered as separate panels so they can
        // be toggled independently of it.
        socialPanel = gameOverPanel.Find("Window/SocialPanel");
        buyLivesPanel = gameOverPanel.Find("Window/BuyLivesPanel");
        backgroundButtonPanel = buttonPanel.Find("BackgroundTutorial").gameObject;

        wipPopupPanel = GameObject.Find("PopupPanelWIP").transform;
        olPopupPanel = GameObject.Find("PopupPanelOL").transform;

        popupPanel = GameObject.Find("PopupPanel").transform;
        ywaPanel = GameObject.Find("YouWinAllPanel").transform;
        sadnessPanel = GameObject.Find("SadnessPanel").transform;

		panelsList.Add(buttonPanel);
		panelsList.Add(endPanel);
		panelsList.Add(infoPanel);
		panelsList.Add(pausePanel);
		panelsList.Add(gameOverPanel);
        panelsList.Add(socialPanel);
        panelsList.Add(buyLivesPanel);
        panelsList.Add(tutorialPanel);
        panelsList.Add(wipPopupPanel);
		panelsList.Add(olPopupPanel);
		panelsList.Add(popupPanel);
		panelsList.Add(ywaPanel);
        panelsList.Add(sadnessPanel);
       
        // Four tutorial character sprites, Jerry0 to Jerry3; SetJerryActive shows one at a time.
        jerrySprites = new Transform[4];
        jerrySprites[0] = tutorialPanel.Find("JerrySprites/Jerry0");
        jerrySprites[1] = tutorialPanel.Find("JerrySprites/Jerry1");
        jerrySprites[2] = tutorialPanel.Find("JerrySprites/Jerry2");
        jerrySprites[3] = tutorialPanel.Find("JerrySprites/Jerry3");

		// Runs after all game panels are listed. The score and life labels below are bound by path
		// instead of through the hash.
		CreateLabelsHash();

       

		levelName = infoPanel.Find("LevelNameLabel").gameObject;

		// Takes the first UILabel found under the ScoreTag sprite.
		scoreLabel = infoPanel.Find("ScoreTag/Sprite").GetComponentInChildren<UILabel>();
		lifeLabel = infoPanel.Find("LifeTag").GetComponentInChildren<UILabel>();
		gameMultiplierLabel = infoPanel.Find("ScoreTag/ScoreMultiplierLabel").GetComponentInChildren<UILabel>();

		finalScoreLabel = endPanel.Find("Window/FinalScore").GetComponentInChildren<UILabel>();
        gameOverScoreLabel = gameOverPanel.Find("Window/FinalScore").GetComponentInChildren<UILabel>();
		iQScoreLabel = endPanel.Find("Window/IQScore").GetComponentInChildren<UILabel>();
        gameOverIQScoreLabel = gameOverPanel.Find("Window/IQScore").GetComponentInChildren<UILabel>();
		endPanelmultiplierLabel = endPanel.Find("Window/LevelScore/EndScoreMultiplierLabel").GetComponent<UILabel>();
		endLevelScoreLabel = endPanel.Find("Window/LevelScore/LevelScoreLabel").GetComponent<UILabel>();
		
		nextLevelButton = GameObject.Find("NextLevel"); 	
		pauseButton = GameObject.Find("PauseButton"); 	
		restartLevelButton = endPanel.Find("Window/Sprite/RestartLevelEnd").gameObject; 	
		pauseRestartLevelButton = pausePanel.Find("Window/Sprite/RestartLevelPause").gameObject; 	
		
		endLight = endPanel.Find("Window/Lights").gameObject;
        endYWALight = ywaPanel.Find("Window/Lights").gameObject;

		// A GameObject.Find name containing '/' is matched as the tail of a hierarchy path, so
		// this returns the first active object whose path ends this way.
		soundButton = new Transform[2] {GameObject.Find("Window/Sprite/SoundButton").transform.GetChild(0), GameObject.Find("Window/Sprite/SoundButton").transform.GetChild(1)};
		musicButton = new Transform[2] {GameObject.Find("Window/Sprite/MusicButton").transform.GetChild(0), GameObject.Find("Window/Sprite/MusicButton").transform.GetChild(1)};

        closeButton = popupPanel.Find("PopupWindow/CloseButton").gameObject;
        buttonList.Add(nextLevelButton.transform);
        buttonList.Add(pauseButton.transform);
        buttonList.Add(restartLevelButton.transform);
        buttonList.Add(pauseRestartLevelButton.transform);
        buttonList.Add(closeButton.transform);
        buttonList.Add(pauseButton.transform);

        // For example, 3 buttons on the left and 2 on the right give numButtons 5, and the buttons
        // must be named "0" to "4".
        numButtons = buttonPanel.Find("ContainerLeft").childCount + buttonPanel.Find("ContainerRight").childCount;

		roadObjectGuiLabels = new UILabel[numButtons];
        roadObjectGuiButton = new UIButton[numButtons];
        roadObjectGuiAnimator = new Animator[numButtons];

        // One arrow per road-object button, found directly under ButtonPanel as "Arrow0",
        // "Arrow1", and so on.
        ArrowTutorialSprites = new GameObject[numButtons];

		for(int i = 0; i < stars.Length; i++){
			// For i = 0 the path is "Window/Sprite/Star_slot_01/Star_01"; the single-digit naming
			// matches the three-star arrays.
			stars[i] = endPanel.Find("Window/Sprite/Star_slot_0" + (i + 1) + "/Star_0" + (i + 1)).gameObject; 
            ywaStars[i] = ywaPanel.Find("Window/Sprite/Star_slot_0" + (i + 1) + "/Star_0" + (i + 1)).gameObject; 
		}
		
		// Each index is looked up first in ContainerLeft and then in ContainerRight. If neither
		// container holds a child with that name, button is null and the next line throws.
		for(int i = 0; i < numButtons; i++){

            Transform button = buttonPanel.Find("ContainerLeft/" + i.ToString());
            if (button == null) button = buttonPanel.Find("ContainerRight/" + i.ToString());

            roadObjectGuiLabels[i] = button.GetComponentInChildren<UILabel>();
            roadObjectGuiButton[i] = button.GetComponent<UIButton>();
            roadObjectGuiAnimator[i] = button.GetComponent<Animator>();

            // Every field is assigned before the struct is added, as C# requires for an unassigned
            // local struct.
            ButtonWidget bw;
            bw.name = i.ToString();
            bw.childrenWidgets = button.GetComponentsInChildren<UIWidget>();

            roadObjectButtonsWidgets.Add(bw);

            ArrowTutorialSprites[i] = buttonPanel.Find("Arrow" + i).gameObject; 
		}
	}

    /// <summary>
    /// AudioType.MUSIC switches the music icon pair and any other value the sound pair. Exactly
    /// one child of the pair ends up active.
    /// </summary>
    public void ChangeAudioIcon(int type, bool value) {
        Transform[] audioObject = soundButton;
        bool mute = value;
        if (type == AudioType.MUSIC)
            audioObject = musicButton;
        // Trace with value true: i = 1 deactivates child 1 and flips mute to false, then i = 0
        // activates child 0. Value false gives the reverse, showing child 1.
        for (int i = 1; i >= 0; i--) {
            audioObject[i].gameObject.SetActive(!mute);
            mute = !mute;
        }
    }
	
	/// <summary>
	/// Hides only the end-panel stars; ywaStars are left as they are.
	/// </summary>
	public void ResetStars() {
		for(int i = 0; i < stars.Length; i++){
			NGUITools.SetActive(stars[i].gameObject, false);
		}
	}

	/// <summary>
	/// Acts on the first panel with a matching name. Hiding a panel does not touch currentOpenPanel
	/// or previousPanel.
	/// </summary>
	public void SetPanel(string name, bool state){
		bool sent = false;
		for(int i = 0; i < panelsList.Count; i++){
			if(panelsList[i].name == name){
				NGUITools.SetActive(panelsList[i].gameObject, state);
				sent = true;
				
				if (state) {
					previousPanel = currentOpenPanel;
					currentOpenPanel = name;
				}
				
				break;
			}
		}
		if (!sent) {
			Debug.LogWarning("Hai settato un pannello che non esiste - " + name);
		}
	}
    /// <summary>
    /// Uses plain SetActive on the first match; unlike SetPanel it does not update any tracking
    /// fields.
    /// </summary>
    public void SetButton(string name, bool state) {
        bool sent = false;
        for (int i = 0; i < buttonList.Count; i++) {
            if (buttonList[i].name == name) {
                buttonList[i].gameObject.SetActive(state);
                sent = true;

                break;
            }
        }
        if (!sent) {
            Debug.LogWarning("Hai settato un bottone che non esiste - " + name);
        }
    }
    /// <summary>
    /// Leaves the button visible and only switches its collider, which NGUI uses to receive clicks.
    /// </summary>
    public void SetButtonCollider(string name, bool state) {
        bool sent = false;
        for (int i = 0; i < buttonList.Count; i++) {
            if (buttonList[i].name == name) {
                buttonList[i].gameObject.collider.enabled = state;
                sent = true;

                break;
            }
        }
        if (!sent) {
            Debug.LogWarning("Hai settato un bottone collider che non esiste - " + name);
        }
    }
    /// <summary>
    /// An index outside 0–3, such as -1, hides all four sprites.
    /// </summary>
    public void SetJerryActive(int index) { 
        for (int i = 0; i < jerrySprites.Length; i++) { 
            if (i == index) { 
                NGUITools.SetActive(jerrySprites[i].gameObject, true);
            } else { 
                NGUITools.SetActive(jerrySprites[i].gameObject, false);
            } 
        } 
    }

    /// <summary>
    /// Pairs a button's index string with every UIWidget under it, so their depths can be shifted
    /// together.
    /// </summary>
    private struct ButtonWidget {
        public string name;
        public UIWidget[] childrenWidgets;
    }

    /// <summary>
    /// Adds 20 to each widget depth when state is true and subtracts 20 when false. Calls must
    /// alternate: a depth of 5 goes to 25 and back to 5, while two true calls give 45.
    /// </summary>
    public void SetRoadObjectButtonWidget(int index, bool state) {
        int depthOffset = -20;
        if (state) 
            depthOffset = 20;
        for (int i = 0; i < roadObjectButtonsWidgets.Count; i++) { 
            // Names were set from the loop index in LoadGamePanels, so this matches the entry at
            // position index.
            if (roadObjectButtonsWidgets[i].name == index.ToString()) {
                for(int j = 0; j < roadObjectButtonsWidgets[i].childrenWidgets.Length; j++) {
                    roadObjectButtonsWidgets[i].childrenWidgets[j].depth += depthOffset;
                }
                break;
            } 
        } 
    }
    
    /// <summary>
    /// With the default of -1 no arrow matches, so every arrow is hidden.
    /// </summary>
    public void SetArrowTutorial(int index = -1) {
        for (int i = 0; i < ArrowTutorialSprites.Length; i++) {
            if (i == index) {
                NGUITools.SetActive(ArrowTutorialSprites[i], true);
            } else {
                NGUITools.SetActive(ArrowTutorialSprites[i], false);
            }
        }
    }

    /// <summary>
    /// Tracking fields update even when no panel has this name. In that case every listed panel is
    /// hidden and no warning is logged.
    /// </summary>
    public void ActivateOnlyOnePanel(string name) { 
        previousPanel = currentOpenPanel; 
        currentOpenPanel = name; 
        for (int i = 0; i < panelsList.Count; i++) { 
            if (panelsList[i].name == name) { 
                NGUITools.SetActive(panelsList[i].gameObject, true); 
            } else { 
                NGUITools.SetActive(panelsList[i].gameObject, false); 
            } 
        } 
    }

	public void SetRoadObjectButton(int index, int state){ //0 - DISABILITATO, 1 - ABILITATO, 2 - SELEZIONATO
        // Rotation is reset on every call before the colors are chosen. A state other than 0, 1 or
        // 2 changes only the rotation.
        roadObjectGuiButton[index].transform.eulerAngles = Vector3.zero;
		switch(state) {
			case 0: 
				// Disabled: the same grey for the default, hover and pressed colors, and the
				// Animator's Selected flag is cleared.
				roadObjectGuiButton[index].defaultColor = new Color(0.5f,0.5f,0.5f,1f);
				roadObjectGuiButton[index].hover = new Color(0.5f,0.5f,0.5f,1f);
				roadObjectGuiButton[index].pressed = new Color(0.5f,0.5f,0.5f,1f);
                roadObjectGuiAnimator[index].SetBool("Selected", false);
				break;
			case 1:
                roadObjectGuiButton[index].ResetDefaultColor();
                roadObjectGuiButton[index].hover = Color.white;
                roadObjectGuiButton[index].pressed = Color.white;
                roadObjectGuiAnimator[index].SetBool("Selected", false);
				break;
			case 2:
				// Selected: a pink tint for all three button colors, and the Animator's Selected
				// flag is set.
				roadObjectGuiButton[index].defaultColor = new Color(1f,0.7f,0.7f,1f);
				roadObjectGuiButton[index].hover = new Color(1f,0.7f,0.7f,1f);
				roadObjectGuiButton[index].pressed = new Color(1f,0.7f,0.7f,1f);
				roadObjectGuiAnimator[index].SetBool("Selected", true);
				break;
		}
		
	}
	
	/// <summary>
	/// Enables only the flag sprite whose object name equals lang; if none matches, every flag is
	/// disabled.
	/// </summary>
	public void SetLanguageFlag(string lang) {
		foreach(UISprite flag in flagsArray){
			if (flag.transform.name == lang) {
				flag.enabled = true;
			} else {
				flag.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Disables the first enabled flag and enables the next one, wrapping from the last back to the
	/// first. It returns that flag's name, which is the form SetLanguageFlag expects.
	/// </summary>
	public string NextLanguage() {
		int numFlag = 0;
		for (int f = 0; f < flagsArray.Length; f++) {
			if (flagsArray[f].enabled) {
				numFlag = f;
				flagsArray[f].enabled = false;
				break;
			}
		}
		// With 3 flags and index 2 enabled the result is 0. If no flag was enabled, numFlag stays
		// 0, so the second flag is chosen.
		if (numFlag == (flagsArray.Length - 1)) {
			numFlag = 0;
		} else {
			numFlag = numFlag+1;
		}
		
		flagsArray[numFlag].enabled = true;
		
		return flagsArray[numFlag].transform.name;
	}
}
