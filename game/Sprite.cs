using UnityEngine;
using System.Collections;

[ExecuteInEditMode]  
[RequireComponent (typeof(MeshFilter), typeof(MeshRenderer))]
public class Sprite : Object2D {
	// Variables that define the number of rectangles
	//	Previous values
	[HideInInspector]private int tWidth = 4;
	[HideInInspector]private int tHeight = 4;
	public int width = 4;
	public int height = 4;
	
	public DFXMode deformation;
	
	// Matrix for building the mesh
	[HideInInspector]private int[] tMatrix;

	// Deformation controls
	//	Backup values
	[HideInInspector]private DFXMode tDeformation;
	[HideInInspector]private Settings tFxSettings;
	// Vertices deformation array
	[HideInInspector]private Vector2[] _deform;
	// Dependenc components
	[HideInInspector]private MeshRenderer tRenderer;
	[HideInInspector]private MeshFilter tFilter;
	
	// For material refresh
	public ImageAttributes image = new ImageAttributes();

	// Reference for the deformation settings
	[HideInInspector]
	public BackupBuffer sBackup = new BackupBuffer();

	// Initialization. Adds the scripts and activates them
	void Awake() {
		Debug.Log("AWAKE");
		// It must have a material otherwise it will create one
		MeshRenderer r = (MeshRenderer)gameObject.GetComponent(typeof(MeshRenderer));
		// A renderer with no material gets the default one, so Update can read sharedMaterial at
		// once.
		if(r.sharedMaterial == null) r.sharedMaterial = defaultMaterial;
		// Creates the plane and adds it to the MeshFilter
		MeshFilter filter = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
		// The mesh is rebuilt on every Awake, including in edit mode, since the class runs in the
		// editor.
		filter.sharedMesh = Create2FacesPlane(name);
		
		// Deformation scripts initialization (if needed)
		tDeformation = deformation;
		BackupData backup = sBackup.GetBackup(tDeformation);
		// An existing settings script is kept, so reloading does not add a second one.
		if(!tFxSettings) {
			tFxSettings = DFX.AddSettingsScript(tDeformation, gameObject, backup);
		}
	}
	void Start() {
		Debug.Log("START");
		// Dependences for applying the deformation
		tFilter = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));

		tRenderer = (MeshRenderer)gameObject.GetComponent(typeof(MeshRenderer));
		
		// CreateMatrix has to run before a grid mesh is built, or tMatrix is still null.
		CreateMatrix();
	}
	// Run-time effects to the mesh
	void Update() {
		// Refresh material in case it was changed by the user
		image.material = tRenderer.sharedMaterial;

		// Deformation changes while playing don't affect mesh buildup
		if(Application.isPlaying && tDeformation != DFXMode.None) {
			// While playing, the deform vectors are regenerated every frame from the current
			// settings.
			_deform = DFX.GenerateDeform(tDeformation, tFxSettings, tWidth, tHeight);
		}
		// Component swaps and rebuilds happen only in debug builds, so release builds keep the
		// mesh and effect they started with.
		if(Debug.isDebugBuild) {			
			// Adds or changes deformation related components
			if(deformation != tDeformation) {
				// If previously it had a deformation component it is removed
				if(tDeformation != DFXMode.None) 
					DestroyImmediate(tFxSettings);
				// Changes last deformation
				tDeformation = deformation;
				// Creates a new deform vector and adds a new deformation related script
				if(tDeformation == DFXMode.None) {
					// With no effect the deform array is all zeros, one entry for each grid point.
					_deform = new Vector2[(tWidth + 1) * (tHeight + 1)];
				} else {
					//  Removes the reference to the old script
					tFxSettings = null;
				}
				// Insert the new deformation script to the game object
				BackupData backup = sBackup.GetBackup(tDeformation);
				if(!tFxSettings) {
					tFxSettings = DFX.AddSettingsScript(tDeformation, gameObject, backup);
				}
			}
			
			// If the number of tiles is smaller than 1 it will be recalculated
			if(width < 1) width = 1;
			if(height < 1) height = 1;
			// if the number of tiles changes recalculate the quad
			if(width != tWidth || height != tHeight) {
				// Changes backups
				tWidth = width;
				tHeight = height;
				
				// Creates a new mesh
				Mesh mesh = Create2FacesPlane(name);
				// if the mesh exist destroys the shared instace and changes reference
				DestroyImmediate(tFilter.sharedMesh);
				tFilter.sharedMesh = mesh;
				
			}
			
			// Backup the data for next instance
			if(tDeformation != DFXMode.None) {
				// Settings are stored each frame so that switching back to this effect restores
				// them.
				BackupData backupd =  DFX.GetSettingsValues(tFxSettings);
				backupd.deformationFx = tDeformation;
				sBackup.SetBackup(backupd);
			}
			
		}
		
	}

	// Creates the quad and the mesh that uses it. Also the UVs
	Mesh CreateSinglePlane(string name) {
		// Creates the matrix for building-up the mesh
		CreateMatrix();
		
		// Creates the mesh 
		Mesh mesh = new Mesh();
		mesh.name = name;
		
		// Gets the number of points for x axis
		int size_x = tWidth + 1;
		// Initializes the vertices for deformation
		_deform = new Vector2[size_x * (tHeight + 1)];
		
		// Generates the mesh vertices
		mesh.vertices = GenerateVertices(); 
		
		// Initializes the triangles array dimension
		int i = 0;
		int[] triangles = new int[tWidth * tHeight * 6];
		// Fills the triangles array with the matrix of vertices
		for(int y = 0; y < tHeight; y++) {
			for(int x = 0; x < tWidth; x++) {
				// Each cell becomes two triangles, (bottom-left, top-left, top-right) and
				// (top-right, bottom-right, bottom-left).
				triangles[i] = tMatrix[(y * size_x) + x];
				triangles[i + 1] = tMatrix[((y + 1) * size_x) + (x)];
				triangles[i + 2] = tMatrix[((y + 1) * size_x) + (x + 1)];
				triangles[i + 3] = tMatrix[((y + 1) * size_x) + (x + 1)];
				triangles[i + 4] = tMatrix[y * size_x + (x + 1)];
				triangles[i + 5] = tMatrix[y * size_x + x];
				i = i + 6;
			}
		}
		// Adds the vertices to the mesh
		mesh.triangles = triangles;
		
		// Initializes the uv points array
		i = 0;
		Vector2[] uvVectors = new Vector2[size_x * (tHeight + 1)];
		// Builds the uv from the matrix
		for(int y = 0; y <= tHeight; y++) {
			for(int x = 0; x <= tWidth; x++) {
				// UVs run from 0 to 1 across the grid, so on a 4 by 4 grid x=1 maps to u=0.25.
				uvVectors[tMatrix[i]] = new Vector2((float)x / tWidth, (float)y / tHeight);
				i++;
			}
		} 
		// Inserts the uvs to the mesh
		mesh.uv = uvVectors;
		
		// Recalculates normals of the plane
		mesh.RecalculateNormals();
		// Optimizes the mesh for the GPU
		mesh.Optimize();

		return mesh;
	}

	/// <summary>
	/// Builds a double-sided mesh from the "Collider" child of the loaded "mario" resource, then
	/// closes the open outline with side walls between the two faces.
	/// </summary>
	Mesh Create2FacesPlane(string name){
		// The instance only serves to read the mesh data and is destroyed before the method
		// returns.
		GameObject marioColliderFile = Instantiate (Resources.Load ("mario")) as GameObject; 
		MeshFilter marioMeshFilter = marioColliderFile.transform.Find ("Collider").GetComponent(typeof(MeshFilter)) as MeshFilter;
		// The child's local offset is scaled by 50 and its z component is added to vertex y, so a
		// local position of (0.1, 0, 0.2) shifts every vertex by (5, 10).
		Vector3 locPos= marioMeshFilter.transform.localPosition*50;
		Vector3[] marioVertices = marioMeshFilter.sharedMesh.vertices;
		Vector2[] marioUVs = marioMeshFilter.sharedMesh.uv;
		int[] marioTriangles =  marioMeshFilter.sharedMesh.triangles;
		DestroyImmediate (marioColliderFile);
		
		Mesh mesh = new Mesh();
		
		// The first half holds the front face at z 0.01 and the second half the back face at z
		// -0.01, so back vertex k sits at index k plus the source vertex count.
		Vector3[] verticies = new Vector3[marioVertices.Length*2];
		for(int i=0; i<marioVertices.Length; i++){
			verticies[i] = new Vector3(marioVertices[i].x+locPos.x,
			                           marioVertices[i].y+locPos.z,
			                           0.01f);
			verticies[(marioVertices.Length)+i] = new Vector3(marioVertices[i].x+locPos.x,
			                                                  marioVertices[i].y+locPos.z,
			                                                  -0.01f);

		}
		
		// UVs are duplicated in the same layout as the vertices, so both faces sample the same
		// texels.
		Vector2[] uv = new Vector2[marioUVs.Length*2];
		
			
		for(int i=0; i<marioUVs.Length; i++){
			uv[i] = marioUVs[i];
			uv [(marioUVs.Length) + i] = marioUVs[i];
		}
		//find out the max number here
		int maxNumberInTriangles = 0;
		foreach(int i in marioTriangles){
			maxNumberInTriangles = Mathf.Max(maxNumberInTriangles,i);
		}
		// Offset from a front index to its back twin, which matches the vertex layout only when
		// every source vertex is referenced by a triangle.
		maxNumberInTriangles += 1;
		// Counts how many triangle corners each vertex fills; a vertex used by fewer triangles is
		// taken to lie on the outline.
		int[] numberOfTimesPointAppearsInTriangle = new int[marioVertices.Length];
		foreach(int triPoint in marioTriangles){
			numberOfTimesPointAppearsInTriangle[triPoint] += 1;
		}
		ArrayList arrayOfNewTriangles = new ArrayList();
		//trying to find all edges that only contain a single triangle
		for(int times = 1; times<4; times++){
			// For each triangle only the first corner that matches the current count is handled,
			// and walls run to its two neighbours if they are still counted and below 4.
			for(int i = 0;i<marioTriangles.Length;i+=3){
				if( numberOfTimesPointAppearsInTriangle[marioTriangles[i+0]]==times){
					if(numberOfTimesPointAppearsInTriangle[marioTriangles[i+1]] > 0 && numberOfTimesPointAppearsInTriangle[marioTriangles[i+1]] < 4){
						arrayOfNewTriangles.Add(createCorrectlyOrientedPlane(marioTriangles[i+1],marioTriangles[i+0],maxNumberInTriangles));
					}
					if(numberOfTimesPointAppearsInTriangle[marioTriangles[i+2]] > 0 && numberOfTimesPointAppearsInTriangle[marioTriangles[i+2]] < 4){
						arrayOfNewTriangles.Add(createCorrectlyOrientedPlane(marioTriangles[i+0],marioTriangles[i+2],maxNumberInTriangles));
					}
				}else if(numberOfTimesPointAppearsInTriangle[marioTriangles[i+1]]==times){
					if(numberOfTimesPointAppearsInTriangle[marioTriangles[i+2]] > 0 && numberOfTimesPointAppearsInTriangle[marioTriangles[i+2]] < 4 ){
						arrayOfNewTriangles.Add(createCorrectlyOrientedPlane(marioTriangles[i+2],marioTriangles[i+1],maxNumberInTriangles));
					}
					if(numberOfTimesPointAppearsInTriangle[marioTriangles[i+0]] > 0 && numberOfTimesPointAppearsInTriangle[marioTriangles[i+0]] < 4 ){
						arrayOfNewTriangles.Add(createCorrectlyOrientedPlane(marioTriangles[i+1],marioTriangles[i+0],maxNumberInTriangles));
					}
				}else if(numberOfTimesPointAppearsInTriangle[marioTriangles[i+2]]==times){
					if(numberOfTimesPointAppearsInTriangle[marioTriangles[i+1]] > 0 && numberOfTimesPointAppearsInTriangle[marioTriangles[i+1]] < 4 ){
						arrayOfNewTriangles.Add(createCorrectlyOrientedPlane(marioTriangles[i+2],marioTriangles[i+1],maxNumberInTriangles));
					}
					if(numberOfTimesPointAppearsInTriangle[marioTriangles[i+0]] > 0 && numberOfTimesPointAppearsInTriangle[marioTriangles[i+0]] < 4 ){
						arrayOfNewTriangles.Add(createCorrectlyOrientedPlane(marioTriangles[i+0],marioTriangles[i+2],maxNumberInTriangles));
					}
				}
			}
			//clear points with single triangle and start over
			for(int i = 0;i<marioTriangles.Length;i+=3){
				if( numberOfTimesPointAppearsInTriangle[marioTriangles[i+0]]==times){
					numberOfTimesPointAppearsInTriangle[marioTriangles[i+0]] = 0;
				}else if(numberOfTimesPointAppearsInTriangle[marioTriangles[i+1]]==times){
					numberOfTimesPointAppearsInTriangle[marioTriangles[i+1]] = 0;
				}else if(numberOfTimesPointAppearsInTriangle[marioTriangles[i+2]]==times){
					numberOfTimesPointAppearsInTriangle[marioTriangles[i+2]] = 0;
				}
			}
		}
			
		//assign arrayOfNewTriangles to arrayOfTriangles
		int[] arrayOfTriangles = new int[marioTriangles.Length*2+(arrayOfNewTriangles.Count*6)] ;
		for(int i=0;i<arrayOfNewTriangles.Count;i++){
			int[] triList = (int[])arrayOfNewTriangles[i];
			arrayOfTriangles[marioTriangles.Length*2+(i*6)+0] = triList[0];
			arrayOfTriangles[marioTriangles.Length*2+(i*6)+1] = triList[1];
			arrayOfTriangles[marioTriangles.Length*2+(i*6)+2] = triList[2];
			arrayOfTriangles[marioTriangles.Length*2+(i*6)+3] = triList[3];
			arrayOfTriangles[marioTriangles.Length*2+(i*6)+4] = triList[4];
			arrayOfTriangles[marioTriangles.Length*2+(i*6)+5] = triList[5];
		}
		for(int i=0;i<marioTriangles.Length;i+=3){
			arrayOfTriangles[i] = marioTriangles[i];
			arrayOfTriangles[i+1] = marioTriangles[i+1];
			arrayOfTriangles[i+2] = marioTriangles[i+2];
			// Back triangles take the corners in reverse order so their winding, and so their
			// normals, face the other way.
			arrayOfTriangles[marioTriangles.Length+i] = (maxNumberInTriangles)+marioTriangles[i+2];
			arrayOfTriangles[marioTriangles.Length+i+1] = (maxNumberInTriangles)+marioTriangles[i+1];
			arrayOfTriangles[marioTriangles.Length+i+2] = (maxNumberInTriangles)+marioTriangles[i+0];
		}
		mesh.vertices = verticies;
		mesh.uv = uv;
		mesh.triangles = arrayOfTriangles;
		mesh.RecalculateNormals();
		mesh.Optimize ();
		return mesh;
	}

	/// <summary>
	/// Returns two triangles joining edge (tri1, tri2) on the front to the same edge on the back,
	/// with len as the front to back offset.
	/// </summary>
	int[] createCorrectlyOrientedPlane(int tri1,int tri2, int len){

		return new int[6] {tri1, tri2, len+tri2, tri1, len+tri2, len+tri1};
	}
	
	
	// Creates the matrix that defines the quad
	void CreateMatrix() {
		// Initializes the counter and sets the row size
		int count = 0;
		int size_x = tWidth + 1;

		// Initializes matrix
		tMatrix = new int[(tHeight + 1) * size_x];
		// Fills the matrix with no-number
		for(int i = 0, length = tMatrix.Length; i < length; i++) tMatrix[i] = -1;
		
		// Loops through all the pixels
		for(int y = 0; y < tHeight; y++) {
			for(int x = 0; x < tWidth; x++) {
				// Adds the values to the matrix
				count += FillMatrix(count, ((y * size_x) + x));
				count += FillMatrix(count, ((y * size_x) + (x + 1)));
				count += FillMatrix(count, (((y + 1) * size_x) + x));
				count += FillMatrix(count, (((y + 1) * size_x) + (x + 1)));
			} 
		}
	}
	// Inserts a new number in the matrix
	int FillMatrix(int count, int pos) {
		// Only the first visit numbers a position, so corners shared by cells keep one index.
		if(tMatrix[pos] == -1) {
			tMatrix[pos] = count;
			return 1;
		}
		return 0;
	}
	
	// Generates the mesh vertices
	Vector3[] GenerateVertices() {
		// Deformation controls
		int deformX = 0;
		int deformY = 0;
		// sBackup is the Settings reference so it knows about the deformation
		BackupData backup = sBackup.GetBackup(tDeformation);
		if(backup != null) {
			if(backup.deformX) deformX = 1;
			if(backup.deformY) deformY = 1;
		}
		
		// Initializes the points array
		Vector3[] points = new Vector3[(tWidth + 1) * (tHeight + 1)];
		int i = 0;
		// Auxiliar data
		float wids = tWidth;
		float heis = tHeight;

		// Builds the points from the matrix and the deform array
		Vector2 size = new Vector2((float)image.width / Screen.width * Camera.main.aspect, (float)image.height / Screen.height);
		// The handle is a fraction of the image size, so a handle of 0.5 centres the pivot on that
		// axis.
		Vector2 offset = new Vector2(image.handle.x * image.width / Screen.width * Camera.main.aspect, image.handle.y * image.height / Screen.height);
		for(int y = 0; y <= tHeight; y++) {
			for(int x = 0; x <= tWidth; x++) {
				float xAux = ((float)x / wids + _deform[i].x * deformX) * size.x - offset.x;
				// Y deformation is subtracted while x is added, so the two axes bend in opposite
				// directions.
				float yAux = ((float)y / heis - _deform[i].y * deformY) * size.y - offset.y;
				// Scaled by 200 into the mesh's local units.
				points[tMatrix[i]] = new Vector3(xAux*200, yAux*200, 0);
				i++;
			}
		}
		
		return points;
	}
}
