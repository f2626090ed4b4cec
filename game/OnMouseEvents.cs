using UnityEngine;

public class OnMouseEvents : MonoBehaviour {
	public string id;
	
	/// <summary>
	/// A click on this collider sends OnButton with this component to the object and its parents.
	/// The engine's mouse events also come while the game is paused.
	/// </summary>
	void OnMouseUpAsButton () {
		if (enabled)
			SendMessageUpwards("OnButton", this, SendMessageOptions.DontRequireReceiver);
	}
	
	void DisableButtons () {
		SetButton(false);
	}
	
	void EnableButtons () {
		SetButton(true);
	}
	
	void SetButton (bool active) {
		enabled = active;
		ButtonControl button = GetComponent(typeof(ButtonControl)) as ButtonControl;
		if (button != null)
			button.hide = !active;
	}
}
