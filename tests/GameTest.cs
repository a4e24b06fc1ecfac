// Does Unity's part for the tests, as the example does: a fresh engine, the example's levels and prefabs, and the
// game server stand-in on 127.0.0.1. The engine is static, so the tests run one at a time.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
	protected readonly GameServer server = new GameServer();

	protected GameTest() {
		EngineHost.Reset();
		MasterAudio.Events.Clear();
		MasterAudio.Played.Clear();
		MasterAudio.Pitches.Clear();
		MasterAudio.GroupVolumes.Clear();
		MasterAudio.Muted.Clear();
		Scenes.Setup(server.Url);
	}

	public void Dispose() { server.Stop(); }

	protected static SPFacebook Facebook { get { return SA_Singleton<SPFacebook>.instance; } }

	// A level that holds only the zSystem prefab's instance.
	protected static SystemaScript BootSystem() {
		EngineHost.Build(Scenes.SystemObject);
		return GameObject.Find("zSystem").GetComponent<SystemaScript>();
	}

	protected static zStartController StartMenu() {
		EngineHost.LoadLevel("StartMenu");
		EngineHost.Frames(2);
		return (zStartController)UnityEngine.Object.FindObjectsOfType(typeof(zStartController)).Single();
	}

	// Points at the active object of that name and releases the mouse over it for one frame.
	protected static void Click(string name) {
		UICamera.pointedObject = GameObject.Find(name);
		EngineHost.MouseUp = true;
		EngineHost.Frame();
	}

	protected static string Label(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

	protected static void NoErrors() {
		Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Error") || l.StartsWith("Exception"));
	}
}
