/*
 * When particles hit this object, it sets Main's sandValue to 0.05; the Main object is looked up
 * once in Awake.
 */
using UnityEngine;

public class sandCollider : MonoBehaviour {
	private Main mainScript;

	void Awake () {
		mainScript = (Main) FindObjectOfType(typeof(Main));
	}
	
	void OnParticleCollision () {
		mainScript.sandValue = 0.05f;
	}
}
