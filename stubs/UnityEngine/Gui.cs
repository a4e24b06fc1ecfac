// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI; each OnGUI pass is recorded in EngineHost.Drawn, and EngineHost.ClickGui presses a button.
using System;

namespace UnityEngine {
	public static class GUI {
		public delegate void WindowFunction(int id);
		public static GUISkin skin;
		public static int depth;
		public static Color color = Color.white;
		public static bool enabled = true;
		public static void Label(Rect position, string text, GUIStyle style = null) => EngineHost.Drawn.Add("Label:" + text);
		public static void Label(Rect position, GUIContent content, GUIStyle style) => Label(position, content?.text, style);
		public static bool Button(Rect position, string text, GUIStyle style = null) => EngineHost.Button(text);
		public static bool Button(Rect position, GUIContent content, GUIStyle style) => EngineHost.Button(content?.text);
		public static void DrawTexture(Rect position, Texture image) {
			if (image == null) Debug.LogError("null texture passed to GUI.DrawTexture");
			else EngineHost.Drawn.Add("Texture:" + image.name);
		}
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) => DrawTexture(position, image);
		// Calls func at once.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style) {
			EngineHost.Drawn.Add("Window:" + content?.text);
			func(id);
			return clientRect;
		}
	}

	public static class GUILayout {
		public static void Label(string text) => GUI.Label(default(Rect), text);
		public static bool Button(string text) => GUI.Button(default(Rect), text);
	}

	public static class GUIUtility {
		/// <summary>
		/// Does nothing here, while Unity rotates GUI.matrix around the pivot.
		/// </summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) {}
	}

	[Serializable]
	public class GUIContent {
		public string text = "";
		public GUIContent() {}
		public GUIContent(string text) { this.text = text; }
		public static readonly GUIContent none = new GUIContent("");
	}

	public class GUIStyle { public Font font; }

	/// <summary>
	/// Derives straight from Object, not from ScriptableObject as Unity's does, so new GUISkin()
	/// gives a live skin with no warning.
	/// </summary>
	public class GUISkin : Object {
		public GUIStyle window = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];
	}

	public enum TextAnchor { UpperCenter, LowerCenter }
}
