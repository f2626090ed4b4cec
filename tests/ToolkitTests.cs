/*
 * Exercises the toolkit components away from the board. It covers SpriteData frame animation in
 * each mode, AnimationData's frame list and change tracking, and FrameData's quad building. It
 * also covers Tile and Sprite meshes with settings kept across deformation switches, ImageStretch
 * fitting to the 800x480 screen, and the cursor, blinking light, spark and sand effects. Animated
 * builds a four-frame SpriteData with one animation per mode and steps 0.1 s before returning.
 * Frames steps 0.1 s per sample, matching frameStep, so each sample should show the next frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ToolkitTests
{
	static T Add<T>(GameObject go) where T : Component { return (T)go.AddComponent(typeof(T)); }

	static SpriteData Animated(params AnimationMode[] modes)
	{
		Play.Start("empty");
		SpriteData data = Scenes.SpriteFrames(new GameObject("Animated"), 4);
		// Each animation is named after its mode, lasts 10 s, shows one frame per 0.1 s and runs
		// frames 0 to 3 of sFrames.
		data.animations = modes.Select(m => new AnimationData { name = m.ToString(), duration = 10, frameStep = 0.1f, mode = m, tFrames = data.sFrames,
			frames = Enumerable.Range(0, 4).Select(i => new FrameDataExtended { frame = i }).ToArray() }).ToArray();
		foreach (AnimationData animation in data.animations) animation.Initialize();
		Host.Step(0.1f);
		return data;
	}

	static int[] Frames(SpriteData data, int count)
	{
		return Enumerable.Range(0, count).Select(i => { Host.Step(0.1f); return data.frameNumber; }).ToArray();
	}

	/// <summary>
	/// Loop restarts at 0, PingPong turns back at each end without repeating it (3,2,1,0,1) and
	/// Once holds the last frame.
	/// </summary>
	[Theory]
	[InlineData(AnimationMode.Loop, new[] { 0, 1, 2, 3, 0, 1, 2, 3 })]
	[InlineData(AnimationMode.PingPong, new[] { 0, 1, 2, 3, 2, 1, 0, 1, 2, 3, 2 })]
	[InlineData(AnimationMode.Once, new[] { 0, 1, 2, 3, 3, 3 })]
	public void SpriteDataPlaysFramesInTheModesOrderAndShowsEachFramesMesh(AnimationMode mode, int[] order)
	{
		SpriteData data = Animated(mode);
		data.Play(mode.ToString());
		Assert.Equal(order, Frames(data, order.Length));
		MeshFilter filter = (MeshFilter)data.GetComponent(typeof(MeshFilter));
		// The mesh filter shows the rendererMesh of the current frame.
		Assert.Same(data.sFrames[data.frameNumber].rendererMesh, filter.sharedMesh);
		data.Hide();
		Assert.False(data.renderer.enabled);
		data.Show();
		Assert.True(data.renderer.enabled);
	}

	[Fact]
	public void SpriteDataPlaysByIndexForItsDurationAndAddDurationExtendsIt()
	{
		SpriteData data = Animated(AnimationMode.Loop, AnimationMode.PingPong);
		// PingPong is played at 0.35 s. After 0.3 s it is still playing, and AddDuration raises
		// the length to 0.55 s. At 0.4 s it plays and by 0.6 s it has stopped.
		data.animations[1].duration = 0.35f;
		data.Play(1);
		data.Play("PingPong");
		Assert.Equal(AnimationMode.PingPong, data.mode);
		Frames(data, 3);
		Assert.True(data.isPlaying);
		data.AddDuration(0.2f);
		Frames(data, 1);
		Assert.True(data.isPlaying);
		Frames(data, 2);
		Assert.False(data.isPlaying);
		Assert.Equal(0.55f, data.duration, 3);
	}

	[Fact]
	public void AnimationDataListsRepeatsAndTracksChanges()
	{
		FrameData[] frames = { new FrameData { name = "a" }, new FrameData { name = "b" }, new FrameData { name = "c" } };
		AnimationData animation = new AnimationData { tFrames = frames, frames = new[] { new FrameDataExtended { frame = 2, repeat = 2 }, new FrameDataExtended { frame = 0 } } };
		animation.Initialize();
		// repeat = 2 lists frame 2 twice. Initialize copies names from tFrames, so index 2 gets
		// "c".
		Assert.Equal(new[] { 2, 2, 0 }, animation.GetFrames());
		Assert.Equal("c", animation.frames[0].name);
		Assert.False(animation.CheckForChange());

		// 9 is beyond the three frames, so the entry goes back to 2, while 1 is accepted and takes
		// the name "b". Neither case reports a change.
		animation.frames[0].frame = 9;
		Assert.False(animation.CheckForChange());
		Assert.Equal(2, animation.frames[0].frame);
		animation.frames[1].frame = 1;
		Assert.False(animation.CheckForChange());
		Assert.Equal("b", animation.frames[1].name);

		// Renaming an entry writes the name through to tFrames and reports a change.
		animation.frames[1].name = "renamed";
		Assert.True(animation.CheckForChange());
		Assert.Equal("renamed", frames[1].name);
	}

	[Fact]
	public void FrameDataBuildsAQuadAroundItsHandle()
	{
		Play.Start("empty");
		FrameData frame = new FrameData { name = "f", width = 64, height = 32, handle = new Vector3(16, 8, 0), uv = new[] { 0.25f, 0.5f, 0.25f, 0.5f },
			colliderVertices = new[] { new Vector3(0, 0, 1), new Vector3(1, 1, 1), new Vector3(1, 0, 1) }, colliderTriangles = new[] { 0, 1, 2 } };
		FrameData.UpdateScreenSize();
		frame.BuildMeshes("s");
		// 800x480 gives 96 pixels a unit: 64x32 is 0.667 by 0.333, the handle a quarter in.
		Vector3[] v = frame.rendererMesh.vertices;
		// With the handle at (16,8), the bottom left is -16/96 and -8/96, and the top right is (64
		// - 16)/96 = 0.5 and (32 - 8)/96 = 0.25.
		Assert.Equal(-0.1667f, v[0].x, 3);
		Assert.Equal(-0.0833f, v[0].y, 3);
		Assert.Equal(0.5f, v[3].x, 3);
		Assert.Equal(0.25f, v[3].y, 3);
		// uv reads as u, v, width and height. The corners run bottom left, bottom right, top left,
		// top right over u 0.25 to 0.5 and v 0.5 to 1.
		Assert.Equal(new[] { new Vector2(0.25f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.25f, 1), new Vector2(0.5f, 1) }, frame.rendererMesh.uv);
		Assert.Equal("R.s.f", frame.rendererMesh.name);
		// Collider x is scaled like the quad: 1 * 64/96 - 16/96 = 0.5, while z stays as given.
		Assert.Equal(0.5f, frame.colliderMesh.vertices[1].x, 3);
		Assert.Equal(1, frame.colliderMesh.vertices[1].z);
	}

	[Fact]
	public void TileRipplesEachFrameAndSwitchingModesRestoresTheSettings()
	{
		Play.Start("sprites");
		Tile tile = (Tile)Object.FindObjectOfType(typeof(Tile));
		Mesh mesh = ((MeshFilter)tile.GetComponent(typeof(MeshFilter))).sharedMesh;
		Play.Run(0.2f);
		Vector3[] first = mesh.vertices;
		// 121 vertices form an 11 by 11 grid, and 600 indices give 10 by 10 quads of two triangles
		// each.
		Assert.Equal(121, first.Length);
		Assert.Equal(600, mesh.triangles.Length);
		Play.Run(0.1f);
		Assert.NotEqual(first, mesh.vertices);

		((RippleSettings)tile.GetComponent(typeof(RippleSettings))).amplitude = 3;
		Play.Run(0.1f);
		tile.deformation = DFXMode.Disturb;
		Play.Run(0.1f);
		Assert.Null(tile.GetComponent(typeof(RippleSettings)));
		// Disturb comes back with amplitude 1, and the amplitude of 3 set for Ripple returns when
		// Ripple does.
		Assert.Equal(1, ((DisturbSettings)tile.GetComponent(typeof(DisturbSettings))).amplitude);
		tile.deformation = DFXMode.Ripple;
		Play.Run(0.1f);
		Assert.Null(tile.GetComponent(typeof(DisturbSettings)));
		Assert.Equal(3, ((RippleSettings)tile.GetComponent(typeof(RippleSettings))).amplitude);

		// A tile loaded with its material and mesh already set builds no plane in Awake.
		GameObject saved = new GameObject("Saved");
		saved.SetActive(false);
		Add<MeshRenderer>(saved).sharedMaterial = tile.defaultMaterial;
		Mesh savedMesh = Add<MeshFilter>(saved).sharedMesh = new Mesh();
		Add<Tile>(saved).deformation = DFXMode.Ripple;
		saved.SetActive(true);
		Play.Run(0.1f);
		// The assigned mesh still gets the 121-vertex grid once the tile has run.
		Assert.Equal(121, savedMesh.vertices.Length);
	}

	[Fact]
	public void SpriteIsTheModelWithAFrontABackAndWalls()
	{
		Play.Start("sprites");
		Sprite sprite = (Sprite)Object.FindObjectOfType(typeof(Sprite));
		Mesh mesh = ((MeshFilter)sprite.GetComponent(typeof(MeshFilter))).sharedMesh;
		Vector3[] v = mesh.vertices;
		int[] t = mesh.triangles;
		// The front four vertices sit at z 0.01 and the back four at -0.01. The first 12 indices
		// are the front and the back with reversed winding, and every later triangle joins a front
		// vertex to a back one.
		Assert.Equal(8, v.Length);
		Assert.Equal(new Vector3(-0.5f, -0.5f, 0.01f), v[0]);
		Assert.Equal(new Vector3(-0.5f, -0.5f, -0.01f), v[4]);
		Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 6, 5, 4, 7, 6, 4 }, t.Take(12));
		Assert.True(t.Length > 12);
		Assert.True(Enumerable.Range(0, (t.Length - 12) / 3).All(i => t.Skip(12 + 3 * i).Take(3).Any(x => x < 4) && t.Skip(12 + 3 * i).Take(3).Any(x => x >= 4)));
		Assert.NotNull(sprite.GetComponent(typeof(DisturbSettings)));
		Play.Run(0.1f);
		Assert.NotNull(sprite.sBackup.GetBackup(DFXMode.Disturb));
	}

	[Theory]
	[InlineData(ImageStretchEnum.FitWidth, true, ImageAlignmentEnum.Top, 16.667f, 17, -3.5f)]
	[InlineData(ImageStretchEnum.FitWidth, true, ImageAlignmentEnum.Bottom, 16.667f, 17, 3.5f)]
	[InlineData(ImageStretchEnum.FitHeight, false, ImageAlignmentEnum.Center, 2, 10, 0)]
	[InlineData(ImageStretchEnum.FitWidthAndHeight, false, ImageAlignmentEnum.Center, 16.667f, 10, 0)]
	public void ImageStretchFitsAPlaneToTheScreenOnce(ImageStretchEnum mode, bool aspect, ImageAlignmentEnum alignment, float x, float y, float top)
	{
		Play.Start("empty");
		GameObject plane = new GameObject("Plane");
		plane.SetActive(false);
		Add<MeshFilter>(plane).sharedMesh = new Mesh { vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 0, 0.5f) } };
		Add<MeshRenderer>(plane).sharedMaterial = new Material { mainTexture = new Texture { width = 64, height = 64 } };
		ImageStretch stretch = Add<ImageStretch>(plane);
		stretch.mode = mode;
		stretch.maintainAspectRatio = aspect;
		stretch.alignment = alignment;
		plane.SetActive(true);
		Host.Step(0.1f);
		// Top and Bottom differ only in the sign of the resulting height.
		Assert.Equal(x, plane.transform.localScale.x, 2);
		Assert.Equal(y, plane.transform.localScale.y, 2);
		Assert.Equal(top, plane.transform.position.y, 2);
		// The component disables itself after one fit.
		Assert.False(stretch.enabled);
	}

	[Fact]
	public void ImageStretchSizesASpriteToTheScreen()
	{
		Play.Start("empty");
		Add<exPixelPerfectCamera>(Camera.main.gameObject).height = 480;
		GameObject go = new GameObject("Sprite");
		go.SetActive(false);
		exSprite sprite = Add<exSprite>(go);
		sprite.renderCamera = Camera.main;
		sprite.GetCurrentElement().trimRect = new Rect(0, 0, 100, 50);
		Add<ImageStretch>(go).mode = ImageStretchEnum.FitWidth;
		go.SetActive(true);
		Host.Step(0.1f);
		// FitWidth gives the exSprite the 800-pixel screen width and keeps the 50-pixel trim
		// height, marking the size as custom.
		Assert.True(sprite.customSize);
		Assert.Equal(800, sprite.width);
		Assert.Equal(50, sprite.height);
	}

	[Fact]
	public void EffectsDrawTheCursorFlickerSparkAndSetTheSand()
	{
		Main main = Play.Game();
		Host.MoveMouse(100, 200);
		Host.Step(0.1f);
		Assert.False(Screen.showCursor);
		// The cursor replaces the system one. Mouse y 200 becomes GUI y 480 - 200 = 280, since GUI
		// rows count from the top.
		Assert.Contains(Host.Drawn, d => d.Key.x == 100 && d.Key.y == 280 && d.Key.width == 32);

		GameObject lamp = new GameObject("Lamp");
		Light light = Add<Light>(lamp);
		Add<RandomBlinkLight>(lamp);
		// Forty steps of 0.03 s see the light both on and off.
		bool[] states = Enumerable.Range(0, 40).Select(i => { Host.Step(0.03f); return light.enabled; }).ToArray();
		Assert.Contains(true, states);
		Assert.Contains(false, states);

		Spark spark = Add<Spark>(new GameObject("Spark"));
		Host.Step(0.03f);
		spark.Blink(lamp.transform);
		Assert.Same(lamp.transform, spark.transform.parent);
		Play.Run(0.2f);
		// Blink parents the spark to the lamp and grows it within 0.2 s. After 3 s it has shrunk
		// to 0 and disabled itself.
		Assert.True(spark.transform.localScale.y > 0.3f);
		Play.Run(3);
		Assert.False(spark.enabled);
		Assert.Equal(0, spark.transform.localScale.y);

		GameObject sand = new GameObject("Sand");
		Add<sandCollider>(sand);
		sand.SendMessage("OnParticleCollision");
		// A particle hit sets Main's sandValue to 0.05.
		Assert.Equal(0.05f, main.sandValue);
	}
}
