/*
 * Flickers the attached light: every 0.01 seconds it is switched on with a four-in-five chance.
 */
using UnityEngine;

public class RandomBlinkLight : MonoBehaviour {
	private float nextBlink;
	
	void Update () {
		if (Time.time < nextBlink) return;
		light.enabled = (Random.Range(0,5) != 0);
		nextBlink = Time.time + 0.01f;
	}
}
