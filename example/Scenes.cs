// The host's scene builder: makes each level's objects from the project's classes, with their fields
// set, as the engine loads a scene file (the scene files and the art are not part of this code: plain
// materials and textures stand for the art).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public static readonly Vector3 CameraPosition = new Vector3(0, 0, -10);
	/// <summary>
	/// The root objects of the current build, cleared on each Build and activated together at its
	/// end.
	/// </summary>
	static readonly List<GameObject> roots = new List<GameObject>();

	public static void Build(string level)
	{
		roots.Clear();
		// The map scene goes on to the next game; the store scene is not part of this code.
		if (level == "map") Application.LoadLevel("game");
		if (level == "map" || level == "store") return;
		// The camera is always the first root, which is why the next line can use roots[0].
		Root("Main Camera", typeof(Camera)).tag = "MainCamera";
		roots[0].transform.position = CameraPosition;
		if (level == "menu") Menu();
		else if (level == "game") Game();
		else if (level == "sprites") Sprites();
		// Every field is set before the objects wake, as in a loaded scene.
		foreach (GameObject root in roots) root.SetActive(true);
	}

	static void Menu()
	{
		Root("Door").tag = "Door";
		// Collector.Awake looks up the exSpriteFont in its children, so the Stars child must exist
		// before the root is activated.
		Child(Root("Collector", typeof(Collector)), "Stars", typeof(exSpriteFont));
		// ButtonEcho sits on the root so that the OnButton sent upwards from its child buttons is
		// printed.
		GameObject heyzap = Root("HeyZap", typeof(HeyZapControl), typeof(ButtonEcho));
		Button(Child(heyzap, "CheckIn", typeof(exSprite)), "heyzap", new Vector3(6, -4, 0));
		Root("moregames", typeof(moregames), typeof(MoreGamesPanel));
		GameObject ads = Root("Interstitials", typeof(ChartBoostControl));
		((ChartBoostControl)ads.GetComponent(typeof(ChartBoostControl))).android = new ChartBoostID { appID = "YOUR_APP_ID", appSignature = "YOUR_APP_SIGNATURE" };
		ads.AddComponent(typeof(InterstitialControl));
		Root("Social", typeof(SocialControl));
		Root("Touch", typeof(TouchControl));
		((Pointer)Root("Pointer", typeof(Pointer)).GetComponent(typeof(Pointer))).pointerTexture = Blank("pointer").mainTexture;
		Root("Banner", typeof(BannerControl));
		GameObject menu = Root("Title", typeof(title), typeof(ButtonEcho));
		title script = (title)menu.GetComponent(typeof(title));
		string[] ids = { "start", "highscore", "addstars", "facebook", "twitter" };
		// The buttons sit 1.5 units apart from y = 2 downward, so twitter ends at y = -4. Only
		// start's transform is handed to the title script.
		for (int i = 0; i < ids.Length; i++)
		{
			Transform button = Button(menu, ids[i], new Vector3(0, 2 - 1.5f * i, 0));
			if (ids[i] == "start") script.startButton = button;
		}
	}

	static void Game()
	{
		Root("Door").tag = "Door";
		GameObject bar = Root("Bar", typeof(MeshRenderer));
		bar.tag = "Bar";
		((MeshRenderer)bar.GetComponent(typeof(MeshRenderer))).sharedMaterial = Blank("time");
		Root("Particle", typeof(ParticleEmitter)).tag = "Particle";
		Root("Music", typeof(AudioSource)).tag = "Music";
		GameObject first = Root("FirstStone");
		first.tag = "FirstStone";
		first.transform.position = new Vector3(-1.8f, 1.65f, 0);

		// Kept out of roots, so Build never activates it. Its 7 sprite frames are the stone
		// colours that Board reads back.
		GameObject stone = Host.Asset(new GameObject("Stone"));
		SpriteFrames(stone, 7);
		GameObject label = Root("Label", typeof(exSpriteFont));
		GameObject main = Root("Main", typeof(Main), typeof(AudioSource), typeof(ButtonEcho));
		Main script = (Main)main.GetComponent(typeof(Main));
		script.stonePrefab = stone;
		script.particlePrefab = Host.Asset(new GameObject("Burst"));
		// The burst prefab is left inactive.
		script.particlePrefab.SetActive(false);
		script.stoneOverlayMaterial = Blank("overlay");
		script.countdownAudio = new AudioClip[] { new AudioClip(), new AudioClip(), new AudioClip() };
		script.message = (exSpriteFont)label.GetComponent(typeof(exSpriteFont));
		script.scoreText = (exSpriteFont)Root("Score", typeof(exSpriteFont)).GetComponent(typeof(exSpriteFont));
		script.counterText = (exSpriteFont)Root("Moves", typeof(exSpriteFont)).GetComponent(typeof(exSpriteFont));
		script.levelText = (exSpriteFont)Root("Level", typeof(exSpriteFont)).GetComponent(typeof(exSpriteFont));
		// The reset and pause buttons sit under Main, so their OnButton reaches Main and its
		// ButtonEcho. The pause panel's buttons below are under a separate root, so they are not
		// echoed.
		script.bottomButtons = Child(main, "BottomButtons");
		Button(script.bottomButtons, "reset", new Vector3(-6, -4, 0));
		Button(script.bottomButtons, "pause", new Vector3(6, -4, 0));
		script.pauseControl = Root("Pause", typeof(PauseControl));
		((PauseControl)script.pauseControl.GetComponent(typeof(PauseControl))).mainControl = main;
		Button(script.pauseControl, "resume", new Vector3(6, 0, 0));
		Button(script.pauseControl, "exit", new Vector3(6, -2, 0));
		Root("Touch", typeof(TouchControl));
		Root("Pointer", typeof(Pointer));
	}

	static void Sprites()
	{
		Material blank = Blank("image");
		GameObject tile = Root("Tile", typeof(Tile));
		((Tile)tile.GetComponent(typeof(Tile))).defaultMaterial = blank;
		((Tile)tile.GetComponent(typeof(Tile))).deformation = DFXMode.Ripple;
		GameObject sprite = Root("Sprite", typeof(Sprite));
		((Sprite)sprite.GetComponent(typeof(Sprite))).defaultMaterial = blank;
		((Sprite)sprite.GetComponent(typeof(Sprite))).deformation = DFXMode.Disturb;
		sprite.transform.position = new Vector3(3, 0, 0);
		GameObject animated = Root("Animated");
		animated.transform.position = new Vector3(-3, 0, 0);
		SpriteData data = SpriteFrames(animated, 3);
		// Three frames in ping-pong, sharing the sprite's frame list as tFrames. Initialize must
		// run before Play.
		data.animations = new[] { new AnimationData { name = "spin", duration = 60, frameStep = 0.25f, mode = AnimationMode.PingPong, tFrames = data.sFrames,
			frames = new[] { new FrameDataExtended { frame = 0 }, new FrameDataExtended { frame = 1 }, new FrameDataExtended { frame = 2 } } } };
		data.animations[0].Initialize();
		data.Play("spin");
	}

	/// <summary>A SpriteData with a quad for each frame, as the toolkit's editor tool leaves it.</summary>
	public static SpriteData SpriteFrames(GameObject go, int count)
	{
		go.AddComponent(typeof(MeshFilter));
		((MeshRenderer)go.AddComponent(typeof(MeshRenderer))).sharedMaterial = Blank("sprite");
		SpriteData data = (SpriteData)go.AddComponent(typeof(SpriteData));
		// The frames are allocated before each one is set, and Initialize runs only after all are
		// set. The animations array is assigned afterwards, empty, for callers to replace.
		data.Allocate(count);
		for (int i = 0; i < count; i++)
		{
			// Each 64 by 64 frame takes an equal slice of the texture across: with 7 frames, frame
			// 3 starts at u = 3/7 and is 1/7 wide. Its handle at (32,32) is the centre.
			data.SetCollider(i, new FrameData { width = 64, height = 64, uv = new[] { (float)i / count, 0, 1f / count, 1 }, colliderVertices = new Vector3[0], colliderTriangles = new int[0] });
			data.SetFrameName(i, "frame" + i);
			data.SetFrameHandle(i, 32, 32);
		}
		data.Initialize();
		data.animations = new AnimationData[0];
		return data;
	}

	/// <summary>A button as the scenes hold them: Button and Overlay images and a trigger collider.</summary>
	static Transform Button(GameObject parent, string id, Vector3 position)
	{
		GameObject button = Child(parent, id);
		button.transform.localPosition = position;
		((MeshRenderer)Child(button, "Button", typeof(MeshRenderer)).GetComponent(typeof(MeshRenderer))).sharedMaterial = Blank("button");
		((MeshRenderer)Child(button, "Overlay", typeof(MeshRenderer)).GetComponent(typeof(MeshRenderer))).sharedMaterial = Blank("overlay");
		// OnMouseEvents.SetButton finds ButtonControl on its own object, so both components must
		// share Area with the trigger collider.
		GameObject area = Child(button, "Area", typeof(BoxCollider), typeof(ButtonControl), typeof(OnMouseEvents));
		BoxCollider box = (BoxCollider)area.GetComponent(typeof(BoxCollider));
		box.isTrigger = true;
		box.size = new Vector3(2, 1, 2);
		((OnMouseEvents)area.GetComponent(typeof(OnMouseEvents))).id = id;
		// The button object is returned, not Area. Since Child puts children at local zero, both
		// share one position.
		return button.transform;
	}

	static Material Blank(string name)
	{
		// A 64 by 64 texture, so ImageAttributes.Update takes that size.
		return new Material { name = name, mainTexture = new Texture { name = name, width = 64, height = 64 } };
	}

	static GameObject Root(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		// Inactive from the start and listed in roots, so Build can activate all roots only after
		// every field is set.
		go.SetActive(false);
		roots.Add(go);
		foreach (Type type in components) go.AddComponent(type);
		return go;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		// Children are not listed in roots; they become active with their root.
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		foreach (Type type in components) go.AddComponent(type);
		return go;
	}

	/// <summary>Reads a script's private field, as a debugger would.</summary>
	public static T Field<T>(object script, string name)
	{
		// A missing field name makes GetField return null, so GetValue throws. Private fields
		// declared only on a base class are not found.
		return (T)script.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(script);
	}
}

/// <summary>The host's own listener: prints each OnButton that reaches the object.</summary>
public class ButtonEcho : MonoBehaviour
{
	void OnButton(OnMouseEvents mouseEvent) { System.Console.WriteLine("OnButton " + mouseEvent.id); }
}
