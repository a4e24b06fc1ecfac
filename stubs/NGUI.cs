// Stand-in for the NGUI plug-in: widgets, button colours, toggle, NGUITools.SetActive and UICamera.hoveredObject.
using UnityEngine;

public class UIWidget : MonoBehaviour { public int depth; }
public class UILabel : UIWidget { public string text; }
public class UISprite : UIWidget { }
public class UIToggle : MonoBehaviour { public bool value; }

public class UIButton : MonoBehaviour {
	public Color defaultColor = Color.white, hover = Color.white, pressed = Color.white;
	Color startColor;
	bool woke;
	void Awake() { Init(); }
	void Init() { if (!woke) { woke = true; startColor = defaultColor; } }
	// Back to the colour the button had when it woke.
	public void ResetDefaultColor() { Init(); defaultColor = startColor; }
}

public class UICamera : MonoBehaviour {
	// Host: the object under the pointer.
	public static GameObject pointedObject;
	// As NGUI's raycast gives: only an active object whose collider exists and is enabled.
	public static GameObject hoveredObject {
		get {
			GameObject g = pointedObject;
			return g != null && g.activeInHierarchy && g.collider != null && g.collider.enabled ? g : null;
		}
	}
}

public static class NGUITools {
	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
}
