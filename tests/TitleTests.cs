/*
 * Tests the title scene and its service components. The interstitial shows on the first load only,
 * the door opens about two seconds in and the buttons enable after that. Start spends a star or
 * raises an out-of-stars alert, and the extras reach leaderboards, links and check-in. Buttons
 * react to hover, press and fade. ChartBoostControl's cache and show cycle is checked, and a title
 * reload keeps single service objects. Tests read static records such as ChartBoostAndroid.shown,
 * EtceteraAndroid's alert fields and HeyzapLib's counters.
 */
using UnityEngine;
using Xunit;

public class TitleTests
{
	static OnMouseEvents Button(string id) { return Player.Button(id); }

	[Fact]
	public void TitleShowsTheAdOnceOpensTheDoorAndThenEnablesTheButtons()
	{
		Play.Start("menu");
		// Recorder is added to the Door so that OpenDoor messages sent to it are kept.
		Recorder door = (Recorder)GameObject.FindWithTag("Door").AddComponent(typeof(Recorder));
		Assert.Equal(new[] { "Default" }, ChartBoostAndroid.shown);
		Assert.True(((MoreGamesPanel)Object.FindObjectOfType(typeof(MoreGamesPanel))).showing);
		Assert.True(((exSprite)Object.FindObjectOfType(typeof(exSprite))).gameObject.activeSelf);
		Play.Run(1.9f);
		Assert.False(Button("start").enabled);
		Assert.DoesNotContain("OpenDoor", door.heard);
		// The door opens between 1.9 and 2.1 s, yet start and the star label stay off until later.
		Play.Run(0.2f);
		Assert.Contains("OpenDoor", door.heard);
		Assert.False(Button("start").enabled);
		exSpriteFont stars = (exSpriteFont)((Component)Object.FindObjectOfType(typeof(Collector))).GetComponentInChildren(typeof(exSpriteFont));
		Assert.False(stars.enabled);
		Play.Run(2);
		Assert.True(Button("start").enabled);
		Assert.True(stars.enabled);
		Assert.Equal("0", stars.text);

		// A second title load in the same run shows no ad.
		Application.LoadLevel("menu");
		Play.Run(0.1f);
		Assert.Single(ChartBoostAndroid.shown);
	}

	[Fact]
	public void StartSpendsAStarAndLoadsTheGame()
	{
		// Three stars become two. The check-in sprite under HeyZapControl is hidden once the game
		// is under way.
		Play.Game(stars: 3);
		Assert.Equal(2, Collector.Get());
		Assert.False(((Component)Object.FindObjectOfType(typeof(HeyZapControl))).GetComponentInChildren(typeof(exSprite)).gameObject.activeSelf);
	}

	[Theory]
	[InlineData(SystemLanguage.English, "You need 1 Star to play the game.\nGo to the store and grab some Stars.")]
	[InlineData(SystemLanguage.Spanish, "Necesitas 1 Estrella para jugar.\nVe a la tienda y consigue algunas.")]
	public void StartWithoutStarsAlertsAndAddStarsGoesToTheStore(SystemLanguage language, string message)
	{
		Play.Start("menu");
		// The language is set after the load but before the tap, and it picks the alert text.
		Application.systemLanguage = language;
		Play.Run(4.1f);
		Play.Tap("start");
		Assert.Equal("Woops!", EtceteraAndroid.alertTitle);
		Assert.Equal(message, EtceteraAndroid.alertMessage);
		Assert.Equal(new[] { "Add Stars", "OK" }, EtceteraAndroid.alertButtons);
		Assert.Equal(0, Collector.Get());
		// Start stays disabled while the alert is open, and any answer enables it again.
		Assert.False(Button("start").enabled);
		EtceteraAndroidManager.alertButtonClicked("Add Stars");
		Assert.True(Button("start").enabled);
		Play.Run(2.1f);
		Assert.Equal("store", Application.loadedLevelName);
	}

	[Fact]
	public void AddStarsGoesToTheStoreAndOkStays()
	{
		Play.Start("menu");
		Play.Run(4.1f);
		Play.Tap("start");
		EtceteraAndroidManager.alertButtonClicked("OK");
		Play.Run(3);
		Assert.Equal("menu", Application.loadedLevelName);
		Play.Tap("addstars");
		Play.Run(2.1f);
		Assert.Equal("store", Application.loadedLevelName);
	}

	[Fact]
	public void TitleExtrasReachTheServices()
	{
		Play.Start("menu");
		Play.Run(4.1f);
		Play.Tap("highscore");
		Play.Tap("facebook");
		Play.Tap("twitter");
		Play.Tap("heyzap");
		Assert.Equal(1, HeyzapLib.leaderboardsShown);
		Assert.Equal(new[] { "http://www.facebook.com/YOUR_PAGE", "http://twitter.com/YOUR_ACCOUNT" }, Host.OpenedUrls);
		Assert.True(HeyzapLib.loaded);
		Assert.Equal(1, HeyzapLib.checkinPrompts);
	}

	[Fact]
	public void ButtonsHighlightOnHoverArePushedAndReleasedAndFadeWhenHidden()
	{
		Play.Start("menu");
		Play.Run(4.1f);
		OnMouseEvents start = Button("start");
		ButtonControl control = (ButtonControl)start.GetComponent(typeof(ButtonControl));
		// The hover overlay and the button image are siblings of the clickable object under one
		// parent.
		Material overlay = start.transform.parent.Find("Overlay").renderer.sharedMaterial;
		Material image = start.transform.parent.Find("Button").renderer.sharedMaterial;
		Assert.Equal(0, overlay.color.a);
		Vector3 p = Player.ToScreen(start.transform.position);
		Host.MoveMouse(p.x, p.y);
		Play.Run(0.5f);
		Assert.True(overlay.color.a > 0.1f);
		Assert.True(start.audio.isPlaying);
		// A press shows Pushed at once and Released 0.2 s later.
		Host.Press(p.x, p.y);
		Play.Run(0.1f);
		Assert.Equal(ButtonStatus.Pushed, control.status);
		Play.Run(0.2f);
		Assert.Equal(ButtonStatus.Released, control.status);

		start.SendMessage("DisableButtons");
		Play.Run(1);
		Assert.True(image.color.a < 0.01f);
		// The faded button keeps its material, which no other button shares, so fading one button
		// leaves the others visible.
		Assert.Same(image, start.transform.parent.Find("Button").renderer.sharedMaterial);
		Assert.NotSame(image, Button("highscore").transform.parent.Find("Button").renderer.sharedMaterial);
	}

	[Fact]
	public void ChartBoostIsLoadedOnlyBetweenCacheAndShow()
	{
		Play.Start("empty");
		GameObject ads = new GameObject("Ads");
		ChartBoostControl control = (ChartBoostControl)ads.AddComponent(typeof(ChartBoostControl));
		control.android = new ChartBoostID { appID = "id", appSignature = "signature" };
		control.listener = new GameObject("Listener");
		Recorder listener = (Recorder)control.listener.AddComponent(typeof(Recorder));
		// Only Default is listed. Loaded is true after Cache and false after Show, and the finish
		// message notifies the listener and makes Default loaded again.
		control.Initialize();
		Assert.Equal(new[] { "Default" }, control.viewsIDs);
		Assert.False(control.Loaded("Default"));
		control.Cache("Default");
		Assert.True(control.Loaded("Default"));
		Assert.False(control.Loaded("Other"));
		control.Show("Default");
		Assert.False(control.Loaded("Default"));
		ChartBoostAndroidManager.didFinishInterstitial("Default");
		Assert.Equal(new[] { "OnDismissChartBoost" }, listener.heard);
		Assert.True(control.Loaded("Default"));
	}

	[Fact]
	public void ServicesKeepOneCheckInButtonAndBannerAndSplashHide()
	{
		Play.Start("menu");
		Play.Run(4.1f);
		Assert.Null(Object.FindObjectOfType(typeof(BannerControl)));
		// Adding a Splash hides the star count label.
		new GameObject("Splash").AddComponent(typeof(Splash));
		Assert.False(((exSpriteFont)((Component)Object.FindObjectOfType(typeof(Collector))).GetComponentInChildren(typeof(exSpriteFont))).enabled);
		moregames.Hide();
		Assert.False(((MoreGamesPanel)Object.FindObjectOfType(typeof(MoreGamesPanel))).showing);

		// Reloading the title keeps one HeyZapControl and one InterstitialControl rather than
		// adding copies.
		Application.LoadLevel("menu");
		Play.Run(0.1f);
		Assert.Single(Object.FindObjectsOfType(typeof(HeyZapControl)));
		Assert.Single(Object.FindObjectsOfType(typeof(InterstitialControl)));
		GameObject checkIn = ((exSprite)Object.FindObjectOfType(typeof(exSprite))).gameObject;
		HeyZapControl.Hide();
		Assert.False(checkIn.activeSelf);
	}
}
