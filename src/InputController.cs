using UnityEngine;

/// <summary>
/// Run once a frame: clickedButton is the NGUI object released under the pointer in this frame,
/// else null.
/// </summary>
public class InputController {
	public GameObject clickedButton;

	public void Run() {
		bool released = Input.GetMouseButtonUp(0);
		for(int i = 0; i < Input.touchCount; i++)
			if(Input.GetTouch(i).phase == TouchPhase.Ended)
				released = true;
		clickedButton = released ? UICamera.hoveredObject : null;
	}
}
