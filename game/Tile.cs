/*
 * Builds and animates a flat grid mesh of tWidth by tHeight cells. CreateMatrix maps each grid
 * point to a vertex index, CreateCustomPlane uses that map for triangles and UVs, and
 * UpdateVerticles places vertices from image size, screen size, camera aspect and the offsets in
 * _deform. Update relies on the filter and renderer cached in Start, and in debug builds it also
 * follows inspector changes to deformation mode and grid size.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class Tile : Object2D
{
	/// <summary>
	/// Maps grid point row*(tWidth+1)+column to its vertex index; vertices, UVs and triangles all
	/// go through it.
	/// </summary>
	[HideInInspector] private int[] tMatrix;
	
	/// <summary>
	/// Requested cell counts; only the debug-build part of Update clamps them to at least 1 and
	/// copies them into tWidth and tHeight.
	/// </summary>
	public int width = 10;
	public int height = 10;
	public DFXMode deformation;
	public ImageAttributes image = new ImageAttributes();
	[HideInInspector] public BackupBuffer sBackup = new BackupBuffer();
	
	[HideInInspector] private int tWidth = 10;
	[HideInInspector] private int tHeight = 10;
	[HideInInspector] private DFXMode tDeformation;
	[HideInInspector] private Settings tFxSettings;
	[HideInInspector] private MeshRenderer tRenderer;
	[HideInInspector] private MeshFilter tFilter;
	
	/// <summary>
	/// Per-point offsets in grid order, not vertex order, sized (tWidth+1)*(tHeight+1); all zeros
	/// leaves the grid undeformed.
	/// </summary>
	[HideInInspector] private Vector2[] _deform;

	// ==============================================================================

	void Awake()
	{
		Debug.Log("AWAKE");
		MeshRenderer mRenderer = gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;

		// Set default material if required
		if (mRenderer.sharedMaterial == null)
		{
			// The mesh is built only together with the default material, while tWidth and tHeight
			// still hold their field defaults of 10.
			mRenderer.sharedMaterial = defaultMaterial;

			MeshFilter mFilter = gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
			mFilter.sharedMesh = CreateCustomPlane(name);
		}

		// Assign proper FX
		tDeformation = deformation;
		BackupData b = sBackup.GetBackup(tDeformation);
		if (!tFxSettings)
		{
			tFxSettings = DFX.AddSettingsScript(tDeformation, gameObject, b);
		}
	}

	// Use this for initialization
	void Start()
	{
		Debug.Log("START");
		tFilter = gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
		tRenderer = gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		CreateMatrix();
		_deform = new Vector2[(tWidth + 1) * (tHeight + 1)];
	}

	// Update is called once per frame
	void Update()
	{
		// Image FX
		image.material = tRenderer.sharedMaterial;

		if (image.Update())
		{
			tFilter.sharedMesh.vertices = UpdateVerticles();
		}

		// Deformation FX
		if (Application.isPlaying && tDeformation != DFXMode.None)
		{
			_deform = DFX.GenerateDeform(tDeformation, tFxSettings, tWidth, tHeight);
			tFilter.sharedMesh.vertices = UpdateVerticles();
		}

		// Debug build only
		if (Debug.isDebugBuild)
		{
			// Deformation
			if (deformation != tDeformation)
			{
				// Deletes settings script
				if (tDeformation != DFXMode.None)
				{
					DestroyImmediate(tFxSettings);
				}

				tDeformation = deformation;

				if (tDeformation == DFXMode.None)
				{
					_deform = new Vector2[(tWidth + 1) * (tHeight + 1)];
					tFilter.sharedMesh.vertices = UpdateVerticles();
				}
				else
				{
					tFxSettings = null;
				}

				// Adds settings script
				BackupData b = sBackup.GetBackup(tDeformation);
				// Unity's bool test is false for a destroyed component, so this also runs after a
				// switch to None.
				if (!tFxSettings)
				{
					tFxSettings = DFX.AddSettingsScript(tDeformation, gameObject, b);
				}
			}

			// Check if mesh resize is necessary
			if (width < 1)
			{
				width = 1;
			}
			if (height < 1)
			{
				height = 1;
			}

			if (width != tWidth || height != tHeight)
			{
				tWidth = width;
				tHeight = height;
				// The new mesh is built first because CreateCustomPlane also resizes tMatrix and
				// _deform; only then is the old mesh destroyed.
				Mesh mesh = CreateCustomPlane(name);
				DestroyImmediate(tFilter.sharedMesh);
				tFilter.sharedMesh = mesh;
			}

			// Backup
			if (tDeformation != DFXMode.None)
			{
				// Saves the live settings every frame under the active mode, so GetBackup can
				// return them later.
				BackupData b1 = DFX.GetSettingsValues(tFxSettings);
				b1.deformationFx = tDeformation;
				sBackup.SetBackup(b1);
			}
		}
	}

	// ==============================================================================

	Mesh CreateCustomPlane(string name)
	{
		CreateMatrix();
	
		Mesh mesh = new Mesh();
		mesh.name = name;
		
		int vColumns = tWidth + 1;
		int vRows = tHeight + 1;
		_deform = new Vector2[vColumns * vRows];
		mesh.vertices = UpdateVerticles();
	
		int count = 0;
		// Six indices per cell: (r,c),(r+1,c),(r+1,c+1), then (r+1,c+1),(r,c+1),(r,c), two
		// triangles sharing a diagonal.
		int[] triangles = new int[tWidth * tHeight * 6];
		
		for (int row = 0; row < tHeight; row++)
		{
			for (int column = 0; column < tWidth; column++)
			{
				triangles[count] = tMatrix[row * vColumns + column];
				triangles[count + 1] = tMatrix[(row + 1) * vColumns + column];
				triangles[count + 2] = tMatrix[(row + 1) * vColumns + (column + 1)];
				triangles[count + 3] = triangles[count + 2];
				triangles[count + 4] = tMatrix[row * vColumns + (column + 1)];
				triangles[count + 5] = triangles[count];
				count = count + 6;
			}
		}
		mesh.triangles = triangles;
	
		// Start mesh UV automation
		count = 0;
		Vector2[] uv = new Vector2[vColumns * vRows];
		
		for (int row = 0; row <= tHeight; row++)
		{
			for (int column = 0; column <= tWidth; column++)
			{
				// count walks grid order while tMatrix picks the vertex slot; in a 10-wide grid
				// column 5 gets u = 0.5.
				uv[tMatrix[count]] = new Vector2((float)column / (float)tWidth, (float)row / (float)tHeight);
				count++;
			}
		}
		mesh.uv = uv;
		// Finish mesh UV automation
	
		mesh.RecalculateNormals();
		mesh.Optimize();
		return mesh;
	}

	void CreateMatrix()
	{
		// Numbers grid points in first-visit order over each cell's four corners; for a 2x1 grid
		// (vColumns 3) the map becomes 0,1,4,2,3,5, so vertex order differs from grid order.
		int val = 0;
		int vColumns = tWidth + 1;
		
		// Resize index matrix
		tMatrix = new int[(tHeight + 1) * vColumns];
		for (int count = tMatrix.Length, i = 0; i < count; i++)
		{
			tMatrix[i] = -1;
		}
		
		for (int row = 0; row < tHeight; row++)
		{
			for (int column = 0; column < tWidth; column++)
			{
				val += FillMatrix(val, row * vColumns + column);
				val += FillMatrix(val, row * vColumns + (column + 1));
				val += FillMatrix(val, (row + 1) * vColumns + column);
				val += FillMatrix(val, (row + 1) * vColumns + (column + 1));
			}
		}
	}

	int FillMatrix(int count, int pos)
	{
		// Only an unvisited point (-1) takes the next index and returns 1 so the caller advances
		// val; shared corners return 0.
		if (tMatrix[pos] == -1)
		{
			tMatrix[pos] = count;
			return 1;
		}
		return 0;
	}

	Vector3[] UpdateVerticles()
	{
		// Vars
		int deformX = 0;
		int deformY = 0;
		// deformX and deformY act as 0-or-1 multipliers, so each axis of the offsets is switched
		// by the mode's backup flags; with no backup no offset applies.
		BackupData b = sBackup.GetBackup(tDeformation);
		if (b != null)
		{
			if (b.deformX) deformX = 1;
			if (b.deformY) deformY = 1;
		}
		
		Vector3[] vertices = new Vector3[(tWidth + 1) * (tHeight + 1)];
		int c = 0;
		float wX = tWidth;
		float hY = tHeight;
		// s scales unit grid coordinates to the image's share of the screen, h is the handle in
		// the same units; image width 100, screen width 1000 and aspect 1.6 give s.x = 0.16.
		Vector2 s = new Vector2((float)image.width / (float)Screen.width * Camera.main.aspect, (float)image.height / (float)Screen.height);
		Vector2 h = new Vector2(image.handle.x * image.width / Screen.width * Camera.main.aspect, image.handle.y * image.height / Screen.height);

		// Iteration
		for (int row = 0; row <= tHeight; row++)
		{
			for (int column = 0; column <= tWidth; column++)
			{
				// Calculating deformations plus original position
				float x = ((column / wX) + (_deform[c].x * deformX)) * s.x - h.x;
				// y subtracts its offset where x adds it; column 5 of 10 with no offset, s.x 0.16
				// and h.x 0 gives x = 0.08, stored as 16 after the factor 200.
				float y = ((row / hY) - (_deform[c].y * deformY)) * s.y - h.y;

				// Assigning results to verticles array
				vertices[tMatrix[c]] = new Vector3(x * 200, y * 200, 0f);
				c++;
			}
		}
		return vertices;
	}
}
