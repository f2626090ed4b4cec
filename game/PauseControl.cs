/*
 * Relays each OnButton message to mainControl, with no error if nothing there handles it.
 */
using UnityEngine;

public class PauseControl : MonoBehaviour {
	public GameObject mainControl;
	
	private void OnButton (OnMouseEvents mouseEvent) {
		mainControl.SendMessage("OnButton", mouseEvent, SendMessageOptions.DontRequireReceiver);
	}
}
