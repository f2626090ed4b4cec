/*
 * Hides the system cursor and draws a 32-pixel texture at the mouse position instead, above other
 * GUI.
 */
using UnityEngine;

public class Pointer : MonoBehaviour {
	public Texture pointerTexture;
	
	// PRIVATE
	private Transform pointer;
	
	// ---- Methods ----
	
	void Awake () {
		Screen.showCursor = false;
	}
	
	void OnGUI () {
		GUI.depth = -1;
		// Mouse y counts up from the bottom, GUI y from the top, hence the flip.
		GUI.DrawTexture(new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 32, 32), pointerTexture);
	}
}
