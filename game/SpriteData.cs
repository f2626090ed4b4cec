using UnityEngine;

/// <summary>
/// SpriteData class stores the frames and animations of a sprite and plays them
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class SpriteData : MonoBehaviour {
	/// <summary>
	/// -1 means no frame has been applied yet, so the first LateUpdate always sets a mesh.
	/// </summary>
	[HideInInspector]public int sFrameNumber = -1;
	[HideInInspector]public string sFrameName;
	/// <summary>
	/// Editor-facing frame selection; the s-prefixed fields store the last applied values so
	/// changes can be detected.
	/// </summary>
	public int frameNumber;
	public string frameName;
	public FrameDataExpanded[] frames;

	[HideInInspector]public FrameData[] sFrames;
	/// <summary>
	/// The orginal MeshFilter
	/// </summary>
	[HideInInspector]private MeshFilter tGraphics;
	/// <summary>
	/// The main MeshRenderer
	/// </summary>
	[HideInInspector]private MeshRenderer tRenderer;
	/// <summary>
	/// The collider
	/// </summary>
	[HideInInspector]public MeshCollider tCollider;

	/// <summary>
	/// The animation that are loaded in this Sprite
	/// </summary>
	public AnimationData[] animations;
	[HideInInspector]public bool isPlaying;
	/// <summary>
	/// isPlaying copies this after each NormalUpdate so the inspector can show it.
	/// </summary>
	private bool playing;
	private string playingAnimName;
	private int playingAnimNumber;
	private int playingFrame;
	private bool playingFlag;
	private float endTime;
	private float frameTime;

	public float duration;
		/// <summary>
	/// The frame step (1.0f / fps)
	/// </summary>
	public float frameStep;
	/// <summary>
	/// The animation mode
	/// </summary>
	public AnimationMode mode;
	/// <summary>
	/// Hidden tile counts, serialized with the component.
	/// </summary>
	[HideInInspector]public int sTilesWidth = 1;
	[HideInInspector]public int sTilesHeight = 1;
	[HideInInspector]private bool tShow = true;
	[HideInInspector]private int[] playingFrames;
	/// <summary>
	/// Use this flag for all calculation optimizations in release builds
	/// </summary>
	private bool releaseBuild;

	/// <summary>
	/// Looks for animation name in all animations
	/// </summary>
	/// <returns>The index of found animation, otherwise returns -1</returns>
	/// <param name="name">The name of the animation to find</param>
	public int Find(string name) {
		// Returns the first match, so duplicate animation names hide later entries.
		for(int i = 0; i < animations.Length; i++) {
			if(animations[i].name == name) return i;
		}
		return -1;
	}

	/// <summary>
	/// Play the animation that are at the specified index.
	/// </summary>
	/// <param name="number">The animation index to deploy</param>
	public void Play(int number) {
		AnimationData anim = animations[number];
		// Get the anim frames
		if(anim.name != playingAnimName) playingFrames = anim.GetFrames();
		// Set internals
		playingAnimName = anim.name;
		playingAnimNumber = number;
		playing = true;
		// Sets the playing data from the animation
		duration = anim.duration;
		frameStep = anim.frameStep;
		mode = anim.mode;
		// Starting frameTime at frameStep makes the first Update advance to frame 0 at once.
		frameTime = frameStep;
		playingFrame = -1;
		playingFlag = false;
		endTime = Time.time + duration;
	}
	
	/// <summary>
	/// Adds the time to the playing duration
	/// </summary>
	/// <param name="seconds">Seconds to add</param>
	public void AddDuration(float seconds) {
		duration += seconds;
		// endTime moves too, so extending applies to an animation that is already playing.
		endTime += seconds;
	}
 
	/// <summary>
	/// Play the animation that matches the specific name
	/// </summary>
	/// <param name="name">The animation name to find</param>
	public void Play(string name) {
		// Replaying the current name uses the stored index and skips the search; an unknown name
		// leaves the state unchanged.
		if(name != playingAnimName) {
			// Find the animation with that name
			for(int i = 0; i < animations.Length; i++) {
				if(animations[i].name != name) continue;
				// Set the animation
				AnimationData anim = animations[i];
				// Get the anim frames
				if(playingAnimName != anim.name) playingFrames = anim.GetFrames();
				// Do the current one
				playingAnimName = anim.name;
				playingAnimNumber = i;
				playing = true;
				// Sets the playing data from the animation
				duration = anim.duration;
				frameStep = anim.frameStep;
				mode = anim.mode;
				frameTime = frameStep;
				playingFrame = -1;
				playingFlag = false;
				endTime = Time.time + duration;
				break;
			}
		} else {
			// Repeat the current one
			playing = true;
			duration = animations[playingAnimNumber].duration;
			frameStep = animations[playingAnimNumber].frameStep;
			mode = animations[playingAnimNumber].mode;
			frameTime = frameStep;
			playingFrame = -1;
			playingFlag = false;
			endTime = Time.time + duration;
		}
	}
	
	/// <summary>
	/// Shows a rendered sprite in the screen.
	/// </summary>
	public void Show() {
		// Already visible?
		if(tShow) return;
		// Show it
		tShow = true;
		// When Set has not run yet, the first renderer in the children is used instead.
		if(tRenderer) tRenderer.enabled = true;
		else ((MeshRenderer)GetComponentInChildren(typeof(MeshRenderer))).enabled = true;
	}
	public bool Visible() {
		return tShow;
	}
	/// <summary>
	/// Hides a rendered sprite from the screen
	/// </summary>
	public void Hide() {
		// Already hidden?
		if(tShow == false) return;
		// Hide it
		tShow = false;
		if(tRenderer) tRenderer.enabled = false;
		else ((MeshRenderer)GetComponentInChildren(typeof(MeshRenderer))).enabled = false;
	}
	

	//----------------------------------------
	// INITIALIZATION
	//----------------------------------------

	public void DestroyData() {
		// If there is no data just return
		if(sFrames == null) return;
		// Destroys all frame meshes
		for(int f = 0; f < sFrames.Length; f++) sFrames[f].DestroyData();
		// Destroy all arrays
		playingFrames = null;
	}
	
	/// <summary>
	/// The x prefix keeps Unity from calling these as OnDisable and OnEnable.
	/// </summary>
	void xOnDisable() {
		if(sFrames == null) return;
		// Destroy all meshes
		for(int f = 0; f < sFrames.Length; f++) sFrames[f].DestroyData();
	}

	void xOnEnable() {
		if(sFrames == null) return;
		// Re-build all meshes
		for(int f = 0; f < sFrames.Length; f++) sFrames[f].BuildMeshes(name);
	}
	
	/// <summary>
	/// Keeps sFrames and frames the same length; any earlier meshes are not destroyed here.
	/// </summary>
	public void Allocate(int frames) {
		sFrames = new FrameData[frames];
		for(int i = 0; i < frames; i++) sFrames[i] = new FrameData();
		// Data
		this.frames = new FrameDataExpanded[frames];
		for(int i = 0; i < frames; i++) this.frames[i] = new FrameDataExpanded();
	}
	
	public void Initialize() {
		for(int i = 0; i < frames.Length; i++) {
			frames[i].name = sFrames[i].name;
			frames[i].handleX = sFrames[i].handle.x;
			frames[i].handleY = sFrames[i].handle.y;
		}
	}
	
	public void Awake() {
	}
	
	public void Set() {
		// Recalculates the screen size
		FrameData.UpdateScreenSize();
		// Initialize the collider and the mesh filter
		tGraphics = (MeshFilter)GetComponentInChildren(typeof(MeshFilter));
		tRenderer = (MeshRenderer)GetComponentInChildren(typeof(MeshRenderer));
		tCollider = (MeshCollider)GetComponentInChildren(typeof(MeshCollider));
		// Saves the default renderer settings
		tShow = tRenderer.enabled;
		//	If there is no frames data it is time to return	
		if(sFrames == null) return;
		// Creates the meshes if they haven't been created
		if(sFrames[0].rendererMesh == null) {
			for(int i = 0; i < sFrames.Length; i++) sFrames[i].BuildMeshes(name);
		}
		// If it is preloaded as time used in building, a mesh is required
		SetBuildedMesh();
		// The collider must be activated once
		if(tCollider) {
			ActivateCollider();
		}
	}
	
	public void Start() {
		// Set
		Set();
		
		// Now it knows that is not Editor
		releaseBuild = !Application.isEditor;

		// If there is no frames data it is time to return	
		if(sFrames == null) return;
		
		// Copy data only in editor mode
		if(!releaseBuild) {
			// Find the shortest loop
			int length = Mathf.Min(frames.Length, sFrames.Length);
			// Copy data in the loop
			for(int i = 0; i < length; i++) {
				frames[i].name = sFrames[i].name;
				frames[i].handleX = sFrames[i].handle.x;
				frames[i].handleY = sFrames[i].handle.y;
			}
		}
	}

	/// <summary>
	/// Updates the sprites data in run-time. The I/O procedures must be optimized to release code
	/// </summary>
	public void Update() {
		// Optimize for release
		if(releaseBuild) {
			NormalUpdate();
		} else {
			// Manage debug updates
			DebugUpdate();

			// If we change the frame name
			if(frameName != sFrameName) {
				// Loop all the sprite data
				for(int i = 0; i < sFrames.Length; i++) {
					if(sFrames[i].name != frameName) continue;
					// Assign the name
					sFrameName = frameName;
					frameNumber = i;
					// Check the minimum and maximum data
					frameNumber = Mathf.Clamp(frameNumber, 0, frames.Length - 1);
					// Force frame number to change
					sFrameNumber = -1;
					break;
				}
				// Retore data after the debug update
				frameName = sFrameName;
			}
			
			// Run
			NormalUpdate();

			// If we change the frame number
			if(frameNumber != sFrameNumber) {
				// Check the minimum and maximum data
				frameNumber = Mathf.Clamp(frameNumber, 0, frames.Length - 1);
				// Change the name
				frameName = sFrames[frameNumber].name;
			}
		}
	}

	public void LateUpdate() {
		if(releaseBuild) {
			// If nothing changes exit!
			if(frameNumber == sFrameNumber) return;
			// Sets new frame data
			sFrameNumber = frameNumber;
			// Changes the meshes
			tGraphics.sharedMesh = sFrames[frameNumber].rendererMesh;
			if(tCollider) {
				ActivateCollider();
			}
		} else {
			// Track meshes changes
			bool changes = frameNumber != sFrameNumber;
			// Sets new frame data
			sFrameNumber = frameNumber;
			sFrameName = frameName;
			// If something changes build meshes
			if(changes == true) {
				// Builds the meshes
				sFrames[frameNumber].BuildMeshes(name);
				SetBuildedMesh();
				if(tCollider) {
					ActivateCollider();
				}
			}
		}
	}

	public void DebugUpdate() {
		// Find the shortest loop
		int length = Mathf.Min(frames.Length, sFrames.Length);
		// Copy data in the loop
		for(int i = 0; i < length; i++) {
			// Check name and refresh the frame if needed
			if(frames[i].name != sFrames[i].name) {
				// Change name
				sFrames[i].name = frames[i].name;
				// Returns after the first change, so each call applies at most one edit.
				DebugRefresh();
				return;
			}
			// Check handle and refresh the frame if needed
			if(frames[i].handleX != sFrames[i].handle.x || frames[i].handleY != sFrames[i].handle.y) {
				sFrames[i].handle.x = frames[i].handleX;
				sFrames[i].handle.y = frames[i].handleY;
				DebugRefresh();
				return;
			}
		}
		
		// Check for animation changes
		if(animations != null) {
			foreach(AnimationData animData in animations) {
				// Animations get the frame array on first sight and before they are asked for
				// changes.
				if(animData.tInitialized == false) {
					animData.tFrames = sFrames;
					animData.tInitialized = true;
				}
				if(animData.CheckForChange() == true) {
					DebugRefresh();
					return;
				}
			}
		}
	}
	
	public void DebugRefresh() {
		// Find the shotest loop
		int length = Mathf.Min(frames.Length, sFrames.Length);
		// Copy data in the loop
		for(int i = 0; i < length; i++) {
			frames[i].name = sFrames[i].name;
			frames[i].handleX = sFrames[i].handle.x;
			frames[i].handleY = sFrames[i].handle.y;
		}
		// Refres all the animations
		foreach(AnimationData animData in animations) {
			animData.Refresh();
		}
		// Proccess
		frameName = sFrames[frameNumber].name;
		sFrames[frameNumber].BuildMeshes(name);
		SetBuildedMesh();
		if(tCollider) {
			ActivateCollider();
		}
	}
	
	public void NormalUpdate() {
		// Handle animations
		if(playing) {
			frameTime += Time.deltaTime;
			// Advances at most one frame per Update, so frame rates above the display rate fall
			// behind.
			if(frameTime >= frameStep) {
				// Subtract Frame step
				frameTime -= frameStep;
				// State machine
				playingFrame++;
				int anim = 0;
				switch(mode) {
				case AnimationMode.Loop:
					// Check for number of frames
					if(playingFrame >= playingFrames.Length) playingFrame -= playingFrames.Length;
					anim = playingFrame;
					break;
				case AnimationMode.PingPong:
					// Restarts animation on ping or pong
					if(playingFrame >= playingFrames.Length) {
						// After the first lap the turning frame is skipped, so with 4 frames the
						// order is 0,1,2,3,2,1,0,2,... and the flag sets the direction.
						if(playingFrames.Length == 1) playingFrame = 0;
						else playingFrame = 1;
						playingFlag = !playingFlag;
					}
					if(playingFlag == true) anim = playingFrames.Length -1 - playingFrame;
					else anim = playingFrame;
					break;
				default:
					// Once mode stops on the last frame.
					if(playingFrame >= playingFrames.Length) playingFrame = playingFrames.Length - 1;
					anim = playingFrame;
					break;
				}
				// Set frame in order
				frameNumber = playingFrames[anim];
				// Only in Play() the sprite is re-activated
				if(tShow == false) Show();
			}
			// Duration exceded?
			if(Time.time >= endTime) playing = false;
		}
		isPlaying = playing;
	}
	
	public void SetFrameName(int frame, string name) {
		// Check array bonds
		if(frame >= sFrames.Length) return;
		// Change name
		sFrames[frame].name = name;
	}
	
	public void SetFrameHandle(int frame, float x, float y) {
		// Check array bonds
		if(frame >= sFrames.Length) return;
		// Change handle
		sFrames[frame].handle = new Vector3(x, y, 0.0f);
	}
	
	// Collider inserter
	public void SetCollider(int frame, FrameData collider) {
		// The array slot is replaced, and callers own the meshes of the earlier frame.
		sFrames[frame] = collider;
	}
	
	// Collider updater
	public void ActivateCollider() {
		tCollider.sharedMesh = sFrames[frameNumber].colliderMesh;
	}
	
	// Mesh build updater
	public void SetBuildedMesh() {
		tGraphics.sharedMesh = sFrames[frameNumber].rendererMesh;
	}
}
