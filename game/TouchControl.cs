/*
 * Creates two invisible kinematic cube colliders. "Overlay" follows the mouse on every frame.
 * "Touch" jumps to the mouse on a left click, stays there for 0.2 seconds, and is then parked at
 * (-5, -5, -5).
 */
using UnityEngine;

public class TouchControl : MonoBehaviour {
	public Vector3 boxScale = new Vector3(1,1,1);
	
	// PRIVATE
	private Transform touch;
	private Transform touch2;
	private float timer;
	
	// ---- Methods ----
	
	void Awake () {
		touch = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
		// The kinematic rigidbody lets the cube be moved by setting its position, without gravity
		// or other forces acting on it.
		touch.gameObject.AddComponent(typeof(Rigidbody));
		touch.rigidbody.useGravity = false;
		touch.rigidbody.isKinematic = true;
		touch.renderer.enabled = false;
		touch.localPosition = new Vector3(-5,-5,-5);
		// boxScale is read only here, so changing it later does not resize either cube.
		touch.localScale = boxScale;
		touch.name = "Touch";
		
		touch2 = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
		touch2.gameObject.AddComponent(typeof(Rigidbody));
		touch2.rigidbody.useGravity = false;
		touch2.rigidbody.isKinematic = true;
		touch2.renderer.enabled = false;
		touch2.localScale = boxScale;
		touch2.name = "Overlay";
	}
	
	void Update () {
		Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Both cubes are kept on the z = 0 plane, whatever depth the conversion returns.
		touch2.localPosition = new Vector3(mousePos.x, mousePos.y, 0);
		if (Input.GetMouseButtonDown(0)) {
			touch.localPosition = new Vector3(mousePos.x, mousePos.y, 0);
			// A new click restarts the window. For example, a click at t = 3.0 keeps Touch in
			// place until t = 3.2.
			timer = Time.time + 0.2f;
		}
		if (Time.time > timer) {
			touch.localPosition = new Vector3(-5,-5,-5);
		} 
	}
}
