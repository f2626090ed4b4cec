/*
 * Hides the Collector on load, and hides BannerControl again on every frame.
 */
using UnityEngine;

public class Splash : MonoBehaviour {
	
	void Awake () {
		Collector.Hide();
	}
	
	void Update () {
		BannerControl.Hide();
	}
}
