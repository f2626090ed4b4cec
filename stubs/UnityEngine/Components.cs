// Stand-in for the engine's built-in components and assets (Camera, Mesh, MeshFilter, renderers,
// Material, Texture, colliders, Rigidbody, audio, Light, ParticleEmitter): they hold their values;
// nothing is drawn, played or simulated.
using System.Linq;

namespace UnityEngine
{
	/// <summary>An orthographic camera looking down +z, as the project's 2D scenes use.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main { get { return allCameras.FirstOrDefault(c => c.tag == "MainCamera"); } }
		public static Camera[] allCameras { get { return FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray(); } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2 * orthographicSize, p.z + v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 p = transform.position;
			return new Vector3((w.x - p.x) / (2 * orthographicSize * aspect) + 0.5f, (w.y - p.y) / (2 * orthographicSize) + 0.5f, w.z - p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
	}

	public class Mesh : Object
	{
		Vector3[] meshVertices = new Vector3[0];
		int[] meshTriangles = new int[0];
		Vector2[] meshUv = new Vector2[0];

		public Vector3[] vertices { get { return (Vector3[])meshVertices.Clone(); } set { meshVertices = (Vector3[])value.Clone(); } }
		public int[] triangles { get { return (int[])meshTriangles.Clone(); } set { meshTriangles = (int[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])meshUv.Clone(); } set { meshUv = (Vector2[])value.Clone(); } }

		public Bounds bounds
		{
			get
			{
				if (meshVertices.Length == 0) return new Bounds();
				Vector3 min = meshVertices[0], max = min;
				foreach (Vector3 v in meshVertices)
				{
					min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
					max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		/// <summary>
		/// Does nothing in this stub: no normals are kept, unlike Unity, which computes them from
		/// the triangles.
		/// </summary>
		public void RecalculateNormals() { }
		public void Optimize() { }
		public void Clear()
		{
			meshVertices = new Vector3[0];
			meshTriangles = new int[0];
			meshUv = new Vector2[0];
		}

		/// <summary>The unit cube of CreatePrimitive (its eight corners).</summary>
		internal static Mesh Box()
		{
			Mesh mesh = new Mesh { name = "Cube" };
			mesh.meshVertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray();
			return mesh;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Returns the shared mesh itself, so edits reach every filter that shares it. In Unity,
		/// reading mesh first gives this filter its own copy.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
	}

	public class MeshRenderer : Renderer { }

	public class Material : Object
	{
		public Color color = new Color(1, 1, 1, 1);
		public Texture mainTexture;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				// Ignores rotation, unlike Unity's world-space collider bounds, which enclose the
				// rotated box.
				return new Bounds(transform.position + Vector3.Scale(center, s), new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), System.Math.Abs(size.z * s.z)));
			}
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public override Bounds bounds
		{
			get
			{
				if (sharedMesh == null) return base.bounds;
				Bounds b = sharedMesh.bounds;
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position + Vector3.Scale(b.center, s), Vector3.Scale(b.size, s));
			}
		}
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;
		public bool isKinematic;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool isPlaying;
		/// <summary>
		/// Stays true until Stop in this stub, whereas Unity's isPlaying turns false when the clip
		/// ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public class Light : Behaviour { }

	public class ParticleEmitter : Component
	{
		public bool emit;
	}
}
