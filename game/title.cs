/*
 * Runs the title screen. On load it shows ads and overlays and plays a door intro before enabling
 * the buttons, then routes button clicks. Starting a game spends one star through Collector; if
 * that fails, an Android alert offers to add stars. The game and the store are both reached by
 * closing the door, waiting two seconds, hiding the overlays and loading the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class title : MonoBehaviour {
	const string ALERT_OK = "OK";
	const string ALERT_ADDSTARS = "Add Stars";
	
	public Transform startButton;
	
	public bool demo;
	public AudioClip soundClick;
	
	// PRIVATE
	private AudioSource[] audios;
	private GameObject door;
	/// <summary>
	/// This field is static, so it survives scene reloads; the double ad shows only on the first
	/// title load of the run.
	/// </summary>
	private static bool firstTime;

	void Awake () {
		if (!firstTime) {
			firstTime = true;
			InterstitialControl.ShowDoubleAd();
		} 
		door = GameObject.FindWithTag("Door");
		audios = (AudioSource[]) FindObjectsOfType(typeof(AudioSource));
		Main.defaultName = PlayerPrefs.GetString("DefaultName", "Player");
		HeyZapControl.Show();
		moregames.Show();
		
		// The handler is removed in OnDestroy so that a destroyed title is not called by later
		// alerts.
		EtceteraAndroidManager.alertButtonClickedEvent += AlertResponse;
	}
	
	void OnDestroy() {
		EtceteraAndroidManager.alertButtonClickedEvent -= AlertResponse;
	}
	
	void Start () {
		// The buttons stay disabled until StartTitle finishes its four-second intro.
		BroadcastMessage("DisableButtons", SendMessageOptions.DontRequireReceiver);
		if (door != null) door.BroadcastMessage("CloseDoor", false, SendMessageOptions.DontRequireReceiver);
		StartCoroutine(StartTitle());
	}
	
	private void OnButton (OnMouseEvents mouseEvent) {
		// Ids are lower-cased before matching, so "Start" also matches; unknown ids do nothing.
		switch (mouseEvent.id.ToLower()) {
		case "start":
			// The buttons are disabled before the spend, and AlertResponse enables them again if
			// the alert appears.
			BroadcastMessage("DisableButtons", SendMessageOptions.DontRequireReceiver);
			AudioSource.PlayClipAtPoint(soundClick, Vector3.zero);
			// startGame is handed to Spend as the callback; a false return brings up the
			// out-of-stars alert.
			if (!Collector.Spend(1, startButton.position, startGame)) {
				string title = "Woops!";
				string message;
				if (Application.systemLanguage == SystemLanguage.Spanish) {
					message = "Necesitas 1 Estrella para jugar.\nVe a la tienda y consigue algunas.";
				} else {
					message = "You need 1 Star to play the game.\nGo to the store and grab some Stars.";
				}
				string option1 = ALERT_ADDSTARS;
				string option2 = ALERT_OK;
				// The button labels double as identifiers, because AlertResponse compares the
				// clicked label with ALERT_ADDSTARS.
				EtceteraAndroid.showAlert(title, message, option1, option2);
			}
			break;
		case "highscore":
			AudioSource.PlayClipAtPoint(soundClick, Vector3.zero);
			HeyzapLib.showLeaderboards();
			break;
		case "addstars":
			BroadcastMessage("DisableButtons", SendMessageOptions.DontRequireReceiver);
			AudioSource.PlayClipAtPoint(soundClick, Vector3.zero);
			StartCoroutine(StartStore());
			break;
		case "facebook":
			SocialControl.RunFacebook();
			break;
		case "twitter":
			SocialControl.RunTwitter();
			break;
		}
	}
	
	private void AlertResponse(string button) {
		// Any answer re-enables the buttons, and only "Add Stars" goes on to the store.
		BroadcastMessage("EnableButtons", SendMessageOptions.DontRequireReceiver);
		if (button.Equals(ALERT_ADDSTARS)) {
			StartCoroutine(StartStore()); 
		}
	}
	
	private IEnumerator StartTitle () {
		yield return new WaitForSeconds(2);
		if (door != null) door.BroadcastMessage("OpenDoor", true, SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(2);
		Collector.Show();
		BannerControl.Show();
		BroadcastMessage("EnableButtons", SendMessageOptions.DontRequireReceiver);
	}
	
	private void startGame () {
		StartCoroutine(starting());
	}
	
	private IEnumerator starting () {
		// Score and level are reset before the scene change.
		Main.score = 0;
		Main.level = 0;
		// Without a door, the two-second wait still happens but the Collector stays visible.
		if (door != null) {
			Collector.Hide();
			door.BroadcastMessage("CloseDoor", true, SendMessageOptions.DontRequireReceiver);
		}
		yield return new WaitForSeconds(2);
		moregames.Hide();
		HeyZapControl.Hide();
		Application.LoadLevel("game");
	}
	
	private IEnumerator StartStore () {
		if (door != null) {
			Collector.Hide();
			door.BroadcastMessage("CloseDoor", true, SendMessageOptions.DontRequireReceiver);
		}
		yield return new WaitForSeconds(2);
		moregames.Hide();
		HeyZapControl.Hide();
		Application.LoadLevel("store");
	}
}
