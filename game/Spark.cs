/*
 * Animates a spinning spark whose scale pulses from zero toward (0.12, 1, 0.12) and back. Blink
 * attaches it to a target and re-enables it. Update repeats the pulse until a random 0.5 to 2
 * second timer has passed, then disables itself.
 */
using UnityEngine;

public class Spark : MonoBehaviour {
	// PRIVATE
	private Transform trans;
	private float lerp;
	private bool scalingUp;
	private float timer;
	
	void Start () {
		trans = transform;
		trans.localPosition = Vector3.zero;
		trans.localScale = Vector3.zero;
	}
	
	public void Blink (Transform trans) {
		this.trans.parent = trans;
		this.trans.localPosition = new Vector3(0,0,-0.5f);
		scalingUp = true;
		timer = Time.time + Random.Range(0.5f, 2.0f);
		enabled = true;
	}
	
	void Update () {
		if (scalingUp) {
			lerp += 3 * Time.smoothDeltaTime;
			if (lerp > 0.9f) scalingUp = false;
		} else {
			lerp -= 3 * Time.smoothDeltaTime;
			// The timer is checked only at the low point of a pulse, so the current pulse always
			// finishes before the spark stops.
			if (lerp < 0.1f) {
				lerp = 0;
				if (Time.time > timer) enabled = false;
				else scalingUp = true;
			}
		}
		trans.localScale = Vector3.Lerp(Vector3.zero, new Vector3(0.12f, 1.0f, 0.12f), lerp);
		trans.Rotate(Vector3.up * 400 * Time.smoothDeltaTime); 
	}
}
