// The start: plays Unity's part. It starts the game server stand-in, loads the StartMenu level, then clicks
// each button named on the command line and prints what the menu shows after it.
using System;
using System.IO;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		// Delete this folder to start clean; otherwise a run goes on from the last one's prefs.
		EngineHost.PersistentDataPath = Path.GetFullPath("ExamplePrefs");
		Directory.CreateDirectory(EngineHost.PersistentDataPath);
		GameServer server = new GameServer();
		Scenes.Setup(server.Url);
		EngineHost.LoadLevel("StartMenu");
		EngineHost.Frames(5);
		Report("StartMenu booted");
		foreach (string name in args) {
			UICamera.pointedObject = GameObject.Find(name);
			bool found = UICamera.pointedObject != null;
			EngineHost.MouseUp = true;
			// Long enough for a truck animation and the level load that follows it.
			EngineHost.Frames(480);
			Report("click " + name + (found ? "" : " (no such active button)"));
		}
		server.Stop();
	}

	static void Report(string title) {
		Console.WriteLine("== " + title);
		Console.WriteLine("level: " + Application.loadedLevelName);
		foreach (zStartController start in UnityEngine.Object.FindObjectsOfType(typeof(zStartController)))
			Console.WriteLine("open panel: " + start.guiControllerScript.currentOpenPanel);
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
			Console.WriteLine("label " + label.name + ": " + label.text);
		foreach (string line in EngineHost.Drawn) Console.WriteLine("gui " + line);
		foreach (string line in EngineHost.Log) Console.WriteLine("log " + line);
		EngineHost.Log.Clear();
	}
}
