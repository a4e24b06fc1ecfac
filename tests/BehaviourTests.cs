using System;
using System.Linq;
using DigitalOpus.MB.Core;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BehaviourTests : GameTest {
	/// <summary>
	/// Counts level loads it lives through; made with DontDestroyOnLoad so the volume test can show
	/// that Back loads StartMenu exactly once.
	/// </summary>
	class LevelCounter : MonoBehaviour { public int loads; void OnLevelWasLoaded(int level) { loads++; } }

	// Finds or makes each object of the path (the first name a root), then adds the components to the last.
	static GameObject P(string path, params Type[] types) {
		Transform cur = null;
		foreach (string n in path.Split('/'))
			cur = (cur == null ? GameObject.Find("/" + n)?.transform : cur.Find(n)) ?? Scenes.Make(n, cur?.gameObject).transform;
		// Only the last object of the path gets components, and a repeated call with types would
		// add them again.
		foreach (Type t in types) cur.gameObject.AddComponent(t);
		return cur.gameObject;
	}

	// The in-game layout GUIController.LoadGamePanels looks up: road-object buttons 0, 1 left and 2 right.
	static GUIController GameGui() {
		// The whole layout is built before GUIController is constructed on the last line, because
		// the constructor finds these objects by name.
		EngineHost.Build(() => {
			for (int i = 0; i < 3; i++) {
				// Index 0 and 1 go under ContainerLeft and 2 under ContainerRight; with the Label
				// and Icon children each button's subtree holds the three widgets the depth test
				// expects.
				GameObject b = P("ButtonPanel/Container" + (i < 2 ? "Left/" : "Right/") + i, typeof(UIButton), typeof(Animator), typeof(UISprite));
				Scenes.Label("Label", b);
				Scenes.Make("Icon", b, typeof(UISprite));
				P("ButtonPanel/Arrow" + i);
			}
			foreach (string p in new[] { "EndPanel", "YouWinAllPanel" }) {
				P(p + "/Window/Lights");
				for (int k = 1; k <= 3; k++) P(p + "/Window/Sprite/Star_slot_0" + k + "/Star_0" + k);
			}
			foreach (string p in "ButtonPanel/BackgroundTutorial GameOverPanel/Window/SocialPanel GameOverPanel/Window/BuyLivesPanel PopupPanelWIP PopupPanelOL SadnessPanel TutorialPanel/JerrySprites/Jerry0 TutorialPanel/JerrySprites/Jerry1 TutorialPanel/JerrySprites/Jerry2 TutorialPanel/JerrySprites/Jerry3 PausePanel/Window/Sprite/SoundButton/On PausePanel/Window/Sprite/SoundButton/Off PausePanel/Window/Sprite/MusicButton/On PausePanel/Window/Sprite/MusicButton/Off".Split(' '))
				P(p);
			// The WIP popup's FinalScore is at the game-over panel's index: its suffixed name is taken too.
			foreach (string p in "PopupPanelWIP/FinalScore EndPanel/Window/FinalScore EndPanel/Window/IQScore EndPanel/Window/LevelScore/EndScoreMultiplierLabel EndPanel/Window/LevelScore/LevelScoreLabel GameOverPanel/Window/FinalScore GameOverPanel/Window/IQScore InfoPanel/LevelNameLabel InfoPanel/ScoreTag/Sprite/ScoreLabel InfoPanel/ScoreTag/ScoreMultiplierLabel InfoPanel/LifeTag/LifeLabel".Split(' '))
				P(p, typeof(UILabel));
			// These get a BoxCollider as well, so SetButtonCollider has a collider to switch off.
			foreach (string p in "EndPanel/Window/Sprite/RestartLevelEnd PausePanel/Window/Sprite/RestartLevelPause PopupPanel/PopupWindow/CloseButton NextLevel PauseButton".Split(' '))
				P(p, typeof(BoxCollider), typeof(UIButton));
		});
		return new GUIController(1);
	}

	/// <summary>
	/// Reads activeSelf, so a child under an inactive parent still counts as active here.
	/// </summary>
	static bool[] Active(params GameObject[] gos) { return gos.Select(g => g.activeSelf).ToArray(); }

	[Fact]
	public void GameGui_PanelsButtonsLabelsStarsTutorialAndRoadObjects() {
		GUIController gui = GameGui();
		GameObject next = GameObject.Find("NextLevel"), pause = GameObject.Find("PauseButton");
		UIButton b = GameObject.Find("ContainerRight/2").GetComponent<UIButton>();
		GameObject[] jerry = Enumerable.Range(0, 4).Select(i => GameObject.Find("Jerry" + i)).ToArray();
		GameObject[] arrows = Enumerable.Range(0, 3).Select(i => GameObject.Find("Arrow" + i)).ToArray();
		Assert.Equal(3, gui.numButtons);

		// The pause panel is switched off first, so the pattern that follows shows
		// ActivateOnlyOnePanel turning it back on while the other four panels stay off.
		gui.SetPanel("PausePanel", false);
		gui.ActivateOnlyOnePanel("PausePanel");
		Assert.Equal(new[] { true, false, false, false, false }, Active(gui.pausePanel.gameObject, gui.buttonPanel.gameObject, gui.endPanel.gameObject, gui.infoPanel.gameObject, gui.sadnessPanel.gameObject));
		// Opening another panel moves the current name into previousPanel.
		gui.SetPanel("EndPanel", true);
		Assert.True(gui.endPanel.gameObject.activeSelf);
		Assert.Equal("PausePanel", gui.previousPanel);
		Assert.Equal("EndPanel", gui.currentOpenPanel);

		// SetButton switches the whole object off, while SetButtonCollider only disables its
		// collider and leaves the object active.
		gui.SetButton("NextLevel", false);
		gui.SetButtonCollider("PauseButton", false);
		Assert.False(next.activeSelf);
		Assert.False(pause.collider.enabled);
		Assert.True(pause.activeSelf);

		gui.SetLabel("LevelScoreLabel", "120");
		gui.SetLabel("FinalScore0", "7"); // the game-over panel's repeated name gets its index
		Assert.Equal("120", gui.endLevelScoreLabel.text);
		Assert.Equal("7", gui.gameOverScoreLabel.text);

		// End-panel stars are hidden, while the YouWinAll stars keep the active state they were
		// built with.
		gui.ResetStars();
		Assert.All(gui.stars, s => Assert.False(s.activeSelf));
		Assert.All(gui.ywaStars, s => Assert.True(s.activeSelf));

		// Only the last index given stays active; the earlier Jerry sprite is switched off again.
		gui.SetJerryActive(1);
		gui.SetJerryActive(2);
		Assert.Equal(new[] { false, false, true, false }, Active(jerry));
		// With no argument every arrow is hidden; with an index only that arrow is shown.
		gui.SetArrowTutorial();
		Assert.Equal(new[] { false, false, false }, Active(arrows));
		gui.SetArrowTutorial(1);
		Assert.Equal(new[] { false, true, false }, Active(arrows));

		Animator a = b.GetComponent<Animator>();
		// A 30-degree tilt is set first so that the reset by state 2 can be seen.
		b.transform.eulerAngles = new Vector3(0, 0, 30);
		gui.SetRoadObjectButton(2, 2);
		Assert.Equal(new Color(1f, 0.7f, 0.7f, 1f), b.defaultColor);
		Assert.True(a.GetBool("Selected"));
		// Uses the Vector3 == operator, which accepts a squared difference below about 1e-10,
		// while Assert.Equal would call the exact Equals.
		Assert.True(b.transform.eulerAngles == Vector3.zero);
		gui.SetRoadObjectButton(2, 0);
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), b.pressed);
		Assert.False(a.GetBool("Selected"));
		gui.SetRoadObjectButton(2, 1);
		Assert.Equal(Color.white, b.defaultColor);
		Assert.Equal(Color.white, b.hover);
		NoErrors();
	}

	[Fact]
	public void RoadObjectButtonWidget_ShiftsDepthOfThatButtonOnly_AndPairsBack() {
		GUIController gui = GameGui();
		UIWidget[] w1 = gui.roadObjectGuiButton[1].GetComponentsInChildren<UIWidget>(), w0 = gui.roadObjectGuiButton[0].GetComponentsInChildren<UIWidget>();
		// Depths 1, 2 and 3 are set so that the shift is visible against button 0's untouched
		// zeros.
		for (int i = 0; i < w1.Length; i++) w1[i].depth = i + 1;
		gui.SetRoadObjectButtonWidget(1, true);
		// Each depth is raised by 20: 1, 2, 3 become 21, 22, 23.
		Assert.Equal(new[] { 21, 22, 23 }, w1.Select(w => w.depth));
		Assert.All(w0, w => Assert.Equal(0, w.depth));
		gui.SetRoadObjectButtonWidget(1, false);
		// Turning it off takes the 20 away again, and index 7, past the three buttons, changes
		// nothing and does not throw.
		gui.SetRoadObjectButtonWidget(7, true);
		Assert.Equal(new[] { 1, 2, 3 }, w1.Select(w => w.depth));
	}

	[Fact]
	public void AudioIcon_Type0IsMusic_OtherIsSound() {
		GUIController gui = GameGui();
		// Type 0 drives the music icons: false hides the first and shows the second, and the sound
		// icons keep their built state, both active.
		gui.ChangeAudioIcon(0, false);
		Assert.Equal(new[] { false, true }, Active(gui.musicButton[0].gameObject, gui.musicButton[1].gameObject));
		Assert.Equal(new[] { true, true }, Active(gui.soundButton[0].gameObject, gui.soundButton[1].gameObject));
		// For type 1, true shows the first sound icon and hides the second; the music icons keep
		// the state set just before.
		gui.ChangeAudioIcon(1, true);
		Assert.Equal(new[] { true, false }, Active(gui.soundButton[0].gameObject, gui.soundButton[1].gameObject));
		Assert.Equal(new[] { false, true }, Active(gui.musicButton[0].gameObject, gui.musicButton[1].gameObject));
	}

	static TruckController Truck() {
		// The truck is instantiated from the Trucks/Truck resource, so every test gets a fresh
		// copy.
		return ((GameObject)Object.Instantiate(Resources.Load("Trucks/Truck"))).GetComponent<TruckController>();
	}

	[Fact]
	public void Truck_MovesWithOilAndStops_ThenExplodesWithPitch() {
		TruckController t = Truck();
		Animator a = t.GetComponent<Animator>();
		t.MoveForward(new Vector3(0, 0, 3), true);
		EngineHost.Frame(0.5f);
		Assert.Equal(2f, t.transform.position.z, 3); // oil: 4 units a second
		Assert.Equal(new[] { "start" }, a.triggers);
		EngineHost.Frame(0.2f);
		// The stop trigger comes while the truck is still short of the target: after 0.7 s at 4
		// units a second it is at 2.8 of 3.
		Assert.Equal(new[] { "start", "stop" }, a.triggers);
		EngineHost.Frame(0.5f);
		// By 1.2 s the travel covers 4.8 units, more than the 3 needed, so the position is exactly
		// the target and an exact compare holds.
		Assert.Equal(new Vector3(0, 0, 3), t.transform.position);
		int n = a.triggers.Count;
		// Once it has arrived, a further frame adds no trigger.
		EngineHost.Frame();
		Assert.Equal(n, a.triggers.Count);

		// The explosion plays both particle systems, raises the disappear sound's pitch to 1.6 and
		// parks the truck at z 1000, while its Particles child stays at z 3, where the truck
		// stopped.
		t.Explosion(3);
		Assert.Equal(2, t.truckParticles.Length);
		Assert.All(t.truckParticles, p => Assert.True(p.isPlaying));
		Assert.Equal(1.6f, MasterAudio.Pitches["truckDisappearGame"], 4);
		Assert.Equal(new[] { "truckDisappearGame" }, MasterAudio.Events);
		Assert.Equal(3f, t.transform.Find("Particles").position.z);
		Assert.Equal(1000f, t.transform.position.z);
		NoErrors();
	}

	[Fact]
	public void Truck_GaragePositiveOnlyForColor1_HideAndShow() {
		TruckController t = Truck();
		t.MoveForward(new Vector3(0, 0, 1));
		EngineHost.Frame(0.25f);
		Assert.Equal(0.5f, t.transform.position.z, 3); // no oil: 2 units a second
		// Colour 1 gives the positive garage sound and colour 2 the negative one; either way the
		// truck is parked at z 1000.
		t.color = 1;
		t.GarageReached();
		t.color = 2;
		t.GarageReached();
		Assert.Equal(new[] { "truckInGaragePositive", "truckInGarageNegative" }, MasterAudio.Events);
		Assert.Equal(1000f, t.transform.position.z);
		t.Hide();
		Assert.False(t.gameObject.activeSelf);
		// Show turns the object back on and restarts the particles.
		t.Show();
		Assert.True(t.gameObject.activeSelf);
		Assert.All(t.truckParticles, p => Assert.True(p.isPlaying));
	}

	[Fact]
	public void Level001_StartsMusicAndAppliesTruckAndAirPumpAudio() {
		// Truck audio is switched off in the saved prefs and AirPump is muted beforehand; after
		// the level's first frame only Truck is still muted, so AirPump is unmuted by loading the
		// level.
		BootSystem().ppScript.SetBool("audio_truck", false);
		MasterAudio.Muted.Add("AirPump");
		EngineHost.LoadLevel("001");
		EngineHost.Frame();
		Assert.Equal(new[] { "Lead0", "Lead1", "Lead2", "Lead3" }, MasterAudio.Played);
		Assert.Equal(new[] { "Truck" }, MasterAudio.Muted);
		NoErrors();
	}

	static GameObject Control(string name, float y, float z) {
		// Volume controls sit on layer 4 with a BoxCollider, placed at x 0 so they are hit by
		// where the mouse is held.
		GameObject go = Scenes.Make(name, null, typeof(BoxCollider), typeof(VolumeContro));
		go.layer = 4;
		go.transform.position = new Vector3(0, y, z);
		return go;
	}

	static void Hold(float y, float z, int frames = 1) {
		// Places the mouse 100 pixels per unit of z to the right of the screen centre and per unit
		// of y above it; Hold(0, 2.4) sets (1200, 540, 0). The button is released after the held
		// frames.
		EngineHost.MousePosition = new Vector3(Screen.width / 2f + z * 100, Screen.height / 2f + y * 100, 0);
		EngineHost.MouseHeld = true;
		EngineHost.Frames(frames);
		EngineHost.MouseHeld = false;
	}

	[Fact]
	public void VolumeScreen_DragSetsLeadVolume_SoundFires_BackLoadsStartMenuOnce() {
		GameObject knob = null;
		LevelCounter counter = null;
		EngineHost.Build(() => {
			Scenes.SystemObject();
			Scenes.Make("Main Camera", null, typeof(Camera), typeof(MusicContro));
			knob = Control("Slider02", 0, 2);
			GameObject track = Scenes.Make("Track", null, typeof(BoxCollider));
			// The long track on layer 8 spans z from -10 to 10.
			track.layer = 8;
			track.GetComponent<BoxCollider>().size = new Vector3(1, 1, 20);
			Control("Sound04", 3, 0).GetComponent<VolumeContro>().suono = true;
			Control("Back01", -3, 0).GetComponent<VolumeContro>().back = true;
			counter = Scenes.Make("Counter", null, typeof(LevelCounter)).GetComponent<LevelCounter>();
			Object.DontDestroyOnLoad(counter);
		});
		EngineHost.Frame();
		// Knob Slider02 starts at z 2 with Lead1 at 0.4, and dragging to z 3 gives 0.6; both
		// points fit volume = 0.2 × z.
		Assert.Equal(0.4f, MasterAudio.GroupVolumes["Lead1"], 4);
		// Three one-frame holds step the mouse to z 2.4, 2.8 and 3, and a free frame follows to
		// release the button.
		foreach (float z in new[] { 2.4f, 2.8f, 3f }) Hold(0, z);
		EngineHost.Frame();
		Assert.Equal(3f, knob.transform.position.z, 4);
		Assert.Equal(0.6f, MasterAudio.GroupVolumes["Lead1"], 4);

		// Holding the sound control for five frames fires starsSoundGame once, not once per frame;
		// after a release frame a new hold fires it again.
		Hold(3, 0, 5);
		Assert.Equal(new[] { "starsSoundGame" }, MasterAudio.Events);
		EngineHost.Frame();
		Hold(3, 0, 5);
		Assert.Equal(new[] { "starsSoundGame", "starsSoundGame" }, MasterAudio.Events);

		// Thirty held frames on Back still load StartMenu only once, which the surviving counter
		// shows.
		Hold(-3, 0, 30);
		Assert.Equal("StartMenu", Application.loadedLevelName);
		Assert.Equal(1, counter.loads);
	}

	[Fact]
	public void TutorialWindowReleasesOnEveryEnable_GhostBlinksEvery02sStartingHidden() {
		GameObject window = null, ghost = null;
		EngineHost.Build(() => {
			window = Scenes.Make("TutorialWindow", null, typeof(Animator), typeof(TutorialWindowController));
			ghost = Scenes.Make("Ghost", null, typeof(TweenGhostRoadObject));
			Scenes.Make("A", ghost, typeof(Renderer));
			Scenes.Make("B", ghost, typeof(Renderer));
		});
		// The window was enabled once when built, so switching it off and on again gives a second
		// Release.
		window.SetActive(false);
		window.SetActive(true);
		Assert.Equal(new[] { "Release", "Release" }, window.GetComponent<Animator>().triggers);

		Renderer[] r = ghost.GetComponentsInChildren<Renderer>();
		// The frame steps put the clock at 0.15, 0.25, 0.4, 0.5 and 0.75 s, and all ghost
		// renderers are seen on, off, off, on, off at those times.
		bool[] seen = new[] { 0.15f, 0.1f, 0.15f, 0.1f, 0.25f }.Select(dt => { EngineHost.Frame(dt); return r.All(x => x.enabled); }).ToArray();
		Assert.Equal(new[] { true, false, false, true, false }, seen);
	}

	[Fact]
	public void BakeButton_BakesAtlasesAndCombinedMesh_AndShowsTime() {
		MB2_TextureBaker tb = null;
		MB2_MeshBaker mb = null;
		EngineHost.Build(() => {
			GameObject target = Scenes.Make("Baker", null, typeof(MB2_MeshBaker), typeof(MB2_TextureBaker));
			tb = target.GetComponent<MB2_TextureBaker>();
			mb = target.GetComponent<MB2_MeshBaker>();
			for (int i = 0; i < 2; i++) {
				GameObject o = Scenes.Make("Obj" + i, null, typeof(Renderer));
				// Each object gets a single material, so the expected atlas materials are read in
				// objsToMesh order.
				o.renderer.materials = new[] { new Material((Shader)null) };
				tb.objsToMesh.Add(o);
			}
			Scenes.Make("Bake", null, typeof(BakeTexturesAtRuntime)).GetComponent<BakeTexturesAtRuntime>().target = target;
		});
		EngineHost.Frame();
		EngineHost.ClickGui("Combine textures & build combined mesh");
		// Two frames are run after the click before the results are read.
		EngineHost.Frames(2);
		Assert.Equal(tb.objsToMesh.Select(o => o.renderer.materials[0]), tb.textureBakeResults.materials);
		// The mesh baker takes the texture baker's result object itself, not a copy with equal
		// contents.
		Assert.Same(tb.textureBakeResults, mb.textureBakeResults);
		Assert.Equal(tb.objsToMesh, mb.objectsInCombinedMesh);
		Assert.True(mb.resultSceneObject != null);
		Assert.Contains(EngineHost.Drawn, d => d.StartsWith("Label:Time to bake textures: "));
		NoErrors();
	}
}
