// Stand-in for the engine's static services (Time, Screen, Input, GUI, PlayerPrefs, Debug,
// Application, Resources) and its script attributes and enums. The host sets what a device would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// smoothDeltaTime just returns deltaTime in this stub, while Unity gives a smoothed
		/// average of recent frame times.
		/// </summary>
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float timeScale = 1;
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 800;
		public static int height { get; internal set; } = 480;
		public static bool showCursor = true;
	}

	public static class Input
	{
		internal static bool buttonDown, buttonUp;
		public static Vector3 mousePosition { get; internal set; }
		/// <summary>
		/// Only the left button (0) can ever report a press in this stub; Unity reports the right
		/// and middle buttons too.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && buttonDown; }
	}

	public static class GUI
	{
		public static int depth;
		/// <summary>
		/// The call only records the rectangle and texture in Host.Drawn for the host to inspect;
		/// nothing is drawn, unlike Unity.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) { Host.Drawn.Add(new KeyValuePair<Rect, Texture>(position, image)); }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static string GetString(string key, string defaultValue = "") { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		/// <summary>
		/// Save does nothing here and every value lives only in memory for the run, while Unity
		/// writes the preferences to disk.
		/// </summary>
		public static void Save() { }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class Debug
	{
		/// <summary>A development build, so the toolkit's debug-only paths run.</summary>
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public enum SystemLanguage { English, Spanish }

	public static class Application
	{
		/// <summary>
		/// Both flags are fixed in this stub, whereas Unity reports whether the code runs in the
		/// editor and whether play mode is on.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get; internal set; }
		public static SystemLanguage systemLanguage { get; set; }
		/// <summary>Asks for the level; it is loaded at the end of the frame.</summary>
		public static void LoadLevel(string name) { Host.pendingLevel = name; }
		/// <summary>Remembered in Host.OpenedUrls, never opened.</summary>
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }
	}

	public static class Resources
	{
		/// <summary>Loads Resources/NAME.obj beside the program as a model asset: one child a named object.</summary>
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".obj");
			if (!File.Exists(file)) return null;
			GameObject model = Host.Asset(new GameObject(path));
			var vertices = new List<Vector3>();
			var uvs = new List<Vector2>();
			var triangles = new List<int>();
			Mesh mesh = null;
			foreach (string line in File.ReadAllLines(file).Concat(new[] { "o" }))
			{
				string[] f = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (f.Length == 0) continue;
				if (f[0] == "v") vertices.Add(new Vector3(Number(f[1]), Number(f[2]), Number(f[3])));
				else if (f[0] == "vt") uvs.Add(new Vector2(Number(f[1]), Number(f[2])));
				else if (f[0] == "f") triangles.AddRange(f.Skip(1).Take(3).Select(v => int.Parse(v.Split('/')[0]) - 1));
				else if (f[0] == "o")
				{
					if (mesh != null)
					{
						mesh.vertices = vertices.ToArray();
						mesh.uv = uvs.ToArray();
						mesh.triangles = triangles.ToArray();
					}
					if (f.Length < 2) break;
					GameObject part = new GameObject(f[1]);
					part.transform.parent = model.transform;
					mesh = new Mesh { name = f[1] };
					((MeshFilter)part.AddComponent(typeof(MeshFilter))).sharedMesh = mesh;
					vertices.Clear();
					uvs.Clear();
					triangles.Clear();
				}
			}
			return model;
		}

		static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }
	}

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute
	{
		internal readonly Type[] types;
		public RequireComponent(Type type) { types = new[] { type }; }
		public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
	}
}
