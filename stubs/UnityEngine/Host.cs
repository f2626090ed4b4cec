// The host's side of the engine stand-in: what the engine itself does around the scripts (the frame
// loop, the mouse, the screen, loading a level through the host's scene builder, a full reset).
// Not an engine API; the example and the tests call it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static int frame;
		internal static string pendingLevel;
		static bool pressed, released;
		static Collider mouseTarget;
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		/// <summary>Builds the named level's objects, as the engine loads a scene file.</summary>
		public static Action<string> SceneBuilder;
		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<KeyValuePair<Rect, Texture>> Drawn = new List<KeyValuePair<Rect, Texture>>();

		/// <summary>Takes the object out of the scene, as a prefab asset that Instantiate copies.</summary>
		public static GameObject Asset(GameObject go)
		{
			go.asset = true;
			return go;
		}

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static void LoadLevel(string name)
		{
			foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyNow(go);
			Application.loadedLevelName = name;
			if (SceneBuilder != null) SceneBuilder(name);
		}

		public static void MoveMouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }
		public static void Press(float x, float y) { MoveMouse(x, y); pressed = true; }
		public static void Release(float x, float y) { MoveMouse(x, y); released = true; }

		public static void Run(float seconds, float step = 1 / 30f)
		{
			for (float t = 0; t < seconds - 1e-4f; t += step) Step(step);
		}

		/// <summary>One frame: Start, Update, coroutines, LateUpdate, triggers, mouse, OnGUI, destroys, level load.</summary>
		public static void Step(float seconds)
		{
			frame++;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.buttonDown = pressed;
			Input.buttonUp = released;
			pressed = released = false;

			for (List<MonoBehaviour> starting; (starting = Live().Where(b => !b.started && b.awoken && b.enabled).ToList()).Count > 0; )
				foreach (MonoBehaviour b in starting) { b.started = true; Messages.Call(b, "Start", null); }
			Each("Update");
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
				else if (co.Ready) co.Advance();
			}
			coroutines.RemoveAll(c => c.done);
			Each("LateUpdate");
			if (Time.timeScale > 0) Triggers();
			MouseEvents();
			Drawn.Clear();
			Each("OnGUI");
			foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
			destroyQueue.Clear();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevel(level);
			}
		}

		/// <summary>Destroys everything and sets the engine and the plug-in stand-ins back to a new start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList()) DestroyNow(go);
			objects.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			contacts.Clear();
			OpenedUrls.Clear();
			Drawn.Clear();
			pendingLevel = null;
			mouseTarget = null;
			pressed = released = Input.buttonDown = Input.buttonUp = false;
			Time.time = Time.deltaTime = 0;
			Time.timeScale = 1;
			Input.mousePosition = Vector3.zero;
			Application.systemLanguage = SystemLanguage.English;
			PlayerPrefs.DeleteAll();
			Random.seed = 0;
			EtceteraAndroid.Reset();
			ChartBoostAndroid.shown.Clear();
			HeyzapLib.Reset();
		}

		/// <summary>The live components of that type on active objects.</summary>
		internal static List<Component> Active(Type type)
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToList();
		}

		static IEnumerable<MonoBehaviour> Live() { return Active(typeof(MonoBehaviour)).Cast<MonoBehaviour>(); }

		static void Each(string method)
		{
			foreach (MonoBehaviour b in Live())
				if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Messages.Call(b, method, null);
		}

		internal static void CallAwake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.awoken) return;
			b.awoken = true;
			Messages.Call(b, "Awake", null);
		}

		internal static void AwakeTree(GameObject go)
		{
			foreach (Transform t in go.transform.Tree())
				if (t.gameObject.activeInHierarchy)
					foreach (Component c in t.gameObject.components.ToList()) CallAwake(c);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToList()) DestroyNow(c);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
				go.transform.destroyed = true;
			}
			else if (obj is Component && !(obj is Transform))
			{
				Component c = (Component)obj;
				if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Messages.Call(c, "OnDestroy", null);
				c.gameObject.components.Remove(c);
			}
			obj.destroyed = true;
		}

		static List<Collider> Colliders() { return Active(typeof(Collider)).Cast<Collider>().Where(c => c.enabled).ToList(); }

		/// <summary>
		/// Only OnTriggerStay and OnTriggerExit are sent: a pair that first touches gets Stay on
		/// that frame, while Unity sends OnTriggerEnter first.
		/// </summary>
		static void Triggers()
		{
			var now = new HashSet<(Collider, Collider)>();
			var all = Colliders();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if ((a.isTrigger || b.isTrigger) && (a.rigidbody != null || b.rigidbody != null) && a.bounds.Intersects(b.bounds))
						now.Add((a, b));
				}
			foreach (var pair in now)
			{
				Messages.Send(pair.Item1.gameObject, "OnTriggerStay", pair.Item2);
				Messages.Send(pair.Item2.gameObject, "OnTriggerStay", pair.Item1);
			}
			foreach (var pair in contacts.Where(p => !now.Contains(p)))
			{
				if (pair.Item1) Messages.Send(pair.Item1.gameObject, "OnTriggerExit", pair.Item2);
				if (pair.Item2) Messages.Send(pair.Item2.gameObject, "OnTriggerExit", pair.Item1);
			}
			contacts = now;
		}

		/// <summary>The collider under the pointer nearest the camera, as the engine's mouse ray finds it.</summary>
		static Collider UnderMouse()
		{
			Camera camera = Camera.main;
			if (camera == null) return null;
			Vector3 p = camera.ScreenToWorldPoint(Input.mousePosition);
			return Colliders().Where(c => { Bounds b = c.bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; })
				.OrderBy(c => c.bounds.min.z).FirstOrDefault();
		}

		/// <summary>
		/// Only down, up and up-as-button are sent; Unity's OnMouseEnter, OnMouseOver, OnMouseExit
		/// and OnMouseDrag never reach scripts in this stub.
		/// </summary>
		static void MouseEvents()
		{
			if (Input.buttonDown && (mouseTarget = UnderMouse()) != null)
				Messages.Send(mouseTarget.gameObject, "OnMouseDown", null);
			if (Input.buttonUp && mouseTarget)
			{
				Collider target = mouseTarget;
				mouseTarget = null;
				Messages.Send(target.gameObject, "OnMouseUp", null);
				if (UnderMouse() == target) Messages.Send(target.gameObject, "OnMouseUpAsButton", null);
			}
		}
	}
}
