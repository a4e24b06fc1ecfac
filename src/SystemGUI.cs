/*
 * Draws full-screen overlays with Unity's immediate-mode GUI: a scene-loading picture, a busy
 * spinner, or a popup with one or two buttons. They are checked in that order, so only the first
 * active one is drawn. OnGUI runs only while the component is enabled, so LoadScene, LoadAjax and
 * OpenPopup set their flag and enable it, while ClosePopup and LoadAjax(false) disable it when
 * nothing else is showing. Start caches the screen percentages that all the layout is built from.
 * GuiEnabling keeps the busy overlay in step with network.isLoading, toggles the ad banner, and
 * disables any GUI drawn after it while an overlay flag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SystemGUI : MonoBehaviour {
	#region Popup Settings
	[Serializable]
	public class PopupSettings {
		public Texture bgPopup;
		public Color alphaPopup;
		/// <summary>
		/// Popup size and centre are percentages of screen width and height. With 50 on a 1000 by
		/// 600 screen, the popup is 500 by 300, centred at 500, 300.
		/// </summary>
		public float popupW = 50;
		public float popupH = 50;
		public float popupX = 50;
		public float popupY = 50;
		public string audioEventOk;
		public string audioEventCancel;
		public bool customWindowStyle;
		public int customWindowIndex;
		public bool customLabelStyle;
		public int customLabelIndex;
		public bool customButtonStyle;
		public int customButtonIndex;
	}
	#endregion

	#region Load Settings
	[Serializable]
	public class LoadSettings {
		public Texture loading;
		public Texture bgLoad;
		public Color alphaLoad;
		public Texture[] bgLoadScene;
		/// <summary>
		/// Side of the spinner as a percentage of screen height.
		/// </summary>
		public float loadDim = 25;
	}
	#endregion
	
	#region Gui Variables
	public GUISkin skin;

	public PopupSettings popupSettings;
	public LoadSettings loadSettings;

	public bool loadScene = false;
	public bool loadAjax = false;
	public bool popup = false;
	public bool browser = false;
	#endregion
	
	#region Private Variables
	[HideInInspector]
	public GUIContent popupTitle;
	[HideInInspector]
	public GUIContent popupMsg;
	[HideInInspector]
	public GUIContent popupConfirm;
	[HideInInspector]
	public GUIContent popupCancel;
	
	private string popupCallbackName;
	private GameObject popupCallbackTarget;
	
	private NetworkGalvalixBased network;
	private SystemaScript sysScript;
	
	private int rndLoadImg;
	private int rndLoadText;
	/// <summary>
	/// Pixels per percent, cached once in Start, so a later resolution change is not picked up.
	/// </summary>
	private float percWidth;
	private float percHeight;
	private Rect bgSize;

	private Rect loadSize;
	private Vector2 rot;
	private float ang;
	
	private float popupWPerc;
	private float popupHPerc;
	#endregion
	
	#region GUI Initialization
	void Start() {
		network = gameObject.GetComponentInChildren<NetworkGalvalixBased>();
		sysScript = gameObject.GetComponent<SystemaScript>();
		rndLoadImg = UnityEngine.Random.Range(0, loadSettings.bgLoadScene.Length);
		percWidth = Screen.width*0.01f;
		percHeight = Screen.height*0.01f;
		
		float dim = loadSettings.loadDim*percHeight;
		// A centred square: loadDim 25 on an 800 by 600 screen gives dim 150 and the rect 325,
		// 225, 150, 150.
		loadSize = new Rect(Screen.width*0.5f-dim*0.5f, Screen.height*0.5f-dim*0.5f, dim, dim);
		rot = new Vector2(Screen.width*0.5f, Screen.height*0.5f);
		
		// A square of the longer side, centred on screen, so backgrounds cover it without
		// stretching. An 800 by 600 screen gives 0, -100, 800, 800.
		if (Screen.width > Screen.height) bgSize = new Rect(0, Screen.height*0.5f-Screen.width*0.5f, Screen.width, Screen.width);
		else bgSize = new Rect(Screen.width*0.5f-Screen.height*0.5f, 0, Screen.height, Screen.height);

		popupWPerc = popupSettings.popupW*percWidth;
		popupHPerc = popupSettings.popupH*percHeight;
		
		for (int i = 0; i < skin.customStyles.Length; i++)
			skin.customStyles[i].font = null;
	}
	#endregion
	
	#region Management
	void OnLevelWasLoaded() {
		loadScene = false;
		loadAjax = false;
		popup = false;
	}

	public void LoadScene(string sceneName) {
		loadScene = true;
		enabled = true;
		StartCoroutine(LoadNewScene(sceneName));
	}
	
	IEnumerator LoadNewScene(string sceneName) {
		// The short wait lets OnGUI draw the load screen before the scene load starts.
		yield return new WaitForSeconds(0.1F);
		Application.LoadLevel(sceneName);
	}
	
	public void LoadAjax(bool onoff) {
		loadAjax = onoff;
		// Only toggles enabled when no popup or scene load is showing, so ending the busy state
		// does not hide them.
		if (!popup && !loadScene) enabled = onoff;
	}

	public void OpenPopup(GUIContent msg, GUIContent title = null, GUIContent confirm = null, GameObject callbackTarget = null, string callbackName = "", GUIContent cancel = null) {
		if (cancel == null) cancel = new GUIContent("Cancel");
		if (title == null) title = GUIContent.none;
		popupTitle = title;
		popupMsg = msg;
		popupConfirm = confirm;
		popupCallbackTarget = callbackTarget;
		popupCallbackName = callbackName;
		popupCancel = cancel;
		// With a callback target but no confirm label, confirm becomes the cancel content.
		// PopupWindow reads that equality as one centred button that runs the callback.
		if (popupCallbackTarget != null) {
			if (popupConfirm == null || popupConfirm == GUIContent.none) popupConfirm = popupCancel;
		}
		popup = true;
		enabled = true;
		// The banner shows unless the noads preference is true; a missing key logs an error and
		// reads as false.
		if (!sysScript.ppScript.GetBool("noads", false)) {
			sysScript.GoogleAdsBannerShow(TextAnchor.LowerCenter, GADBannerSize.BANNER);
		}
	}

	void ClosePopup() {
		popup = false;
		// A scene load or busy overlay that the popup's callback started keeps the component on.
		enabled = loadScene || loadAjax;
		sysScript.GoogleAdsBannerHide();
	}
	#endregion
	
	#region Event Gui
	void OnGUI() {
		GUI.skin = skin;
		GUI.depth = -10;

		// Only one overlay draws per frame, so a popup opened while busy stays hidden until
		// loadAjax clears.
		if (loadScene)
			GUI.DrawTexture(bgSize, loadSettings.bgLoadScene[rndLoadImg]);
		else if (loadAjax) {
			GUI.color = loadSettings.alphaLoad;
			GUI.DrawTexture(bgSize, loadSettings.bgLoad);
			GUI.color = Color.white;
			// A texture twice as tall as it is wide is split in half. One half is drawn turned
			// backwards at half speed, then the matrix is turned back, and the other half is drawn
			// turned forwards at full speed.
			if (loadSettings.loading.height == loadSettings.loading.width*2) {
				GUIUtility.RotateAroundPivot(ang*-0.5f, rot);
				GUI.DrawTextureWithTexCoords(loadSize, loadSettings.loading, new Rect(0, 0, 1, 0.5f));
				GUIUtility.RotateAroundPivot(ang*0.5f, rot);
			}
			GUIUtility.RotateAroundPivot(ang, rot);
			if (loadSettings.loading.height == loadSettings.loading.width*2)
				GUI.DrawTextureWithTexCoords(loadSize, loadSettings.loading, new Rect(0, 0.5f, 1, 0.5f));
			else
				GUI.DrawTexture(loadSize, loadSettings.loading);
			// Grows by 20 degrees per second with no wrap.
			ang += 20*Time.deltaTime;
		} else if (popup) {
			if (popupSettings.bgPopup != null) {
				GUI.depth = -10;
				GUI.color = popupSettings.alphaPopup;
				GUI.DrawTexture(bgSize, popupSettings.bgPopup);
				GUI.color = Color.white;
			}
			GUI.color = Color.white;
			GUI.depth = 1;
			
			GUIStyle wStyle = skin.window;
			if (popupSettings.customWindowStyle) wStyle = skin.customStyles[popupSettings.customWindowIndex];
			GUI.Window(0, new Rect(percWidth*popupSettings.popupX-popupWPerc*0.5f, percHeight*popupSettings.popupY-popupHPerc*0.5f, popupWPerc, popupHPerc), PopupWindow, popupTitle, wStyle);
		}
	}
	
	void PopupWindow(int windowID) {
		GUI.color = Color.white;
		
		float pxW = popupWPerc*0.01f;
		float pxH = popupHPerc*0.01f;

		float marginPerc = pxW*10;
		float buttonH = pxH*10;
		
		Rect cancelRect;
		Rect confirmRect;
		
		GUIStyle lbStyle = skin.label;
		if (popupSettings.customLabelStyle) lbStyle = skin.customStyles[popupSettings.customLabelIndex];
		
		GUIStyle btStyle = skin.button;
		if (popupSettings.customButtonStyle) btStyle = skin.customStyles[popupSettings.customButtonIndex];
		
		float buttonW;
		// A single button is 50 percent of the popup width; two buttons are 35 percent each, with
		// confirm left of centre and cancel right. For a popup 500 wide: pxW is 5, margin 50,
		// buttons 175, confirm at 50 and cancel at 275.
		if (popupCallbackTarget == null || (popupCallbackTarget != null && popupConfirm == popupCancel)) {
			buttonW = pxW*50;
			cancelRect = new Rect(popupWPerc*0.5f-buttonW*0.5f, popupHPerc-buttonH-marginPerc, buttonW, buttonH);
			confirmRect = cancelRect;
		} else {
			buttonW = pxW*35;
			cancelRect = new Rect(popupWPerc*0.5f+marginPerc*0.5f, popupHPerc-buttonH-marginPerc, buttonW, buttonH);
			confirmRect = new Rect(popupWPerc*0.5f-buttonW-marginPerc*0.5f, popupHPerc-buttonH-marginPerc, buttonW, buttonH);
		}
		
		float labelW = popupWPerc-2*marginPerc;
		// Leaves a margin above the label, one between the label and the buttons, and one below
		// the buttons.
		float labelH = popupHPerc-3*marginPerc-buttonH;


		
		GUI.Label(new Rect(popupWPerc*0.5f-labelW*0.5f, marginPerc, labelW, labelH), popupMsg, lbStyle);
		if (popupCallbackTarget != null) {
			if (GUI.Button (confirmRect, popupConfirm, btStyle)) {
				if (popupSettings.audioEventOk != string.Empty) MasterAudio.FireCustomEvent(popupSettings.audioEventOk);
				// The callback runs before ClosePopup, which hides the banner and sets enabled
				// from the flags.
				popupCallbackTarget.SendMessage("PopupCallback", popupCallbackName);
				ClosePopup();
			}
		}
		// Skipped in single-button mode, where the confirm button is the only one.
		if (popupConfirm != popupCancel) {
			if (GUI.Button (cancelRect, popupCancel, btStyle)) {
				if (popupSettings.audioEventCancel != string.Empty) MasterAudio.FireCustomEvent(popupSettings.audioEventCancel);
				ClosePopup();
			}
		}
	}
	#endregion
	
	#region Gui Utility
	public void GuiEnabling() {
		if (network.isLoading && !loadAjax) {
			if (!sysScript.ppScript.GetBool("noads", false)) {
				sysScript.GoogleAdsBannerShow(TextAnchor.LowerCenter, GADBannerSize.BANNER);
			}
			LoadAjax(true);
		}
		else if (!network.isLoading && loadAjax) {
			sysScript.GoogleAdsBannerHide();
			LoadAjax(false);
		}

		if (loadAjax || loadScene || popup || browser)
			GUI.enabled = false;
		GUI.depth = 10;
	}
	#endregion
}
