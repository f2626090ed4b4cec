#pragma warning disable     // Deactivate all compiler warnings.

using UnityEngine;

#region Classes

[System.Serializable]
public class AnimationData
{
	public string name;
	public float duration;
	public float frameStep;
	public AnimationMode mode;
	public FrameDataExtended[] frames;				// Frame array.
	
	[HideInInspector]
	public FrameData[] tFrames;						// Frame array (TOOL).
	[HideInInspector]
	public bool tInitialized;						// Tells if the component was initialized by the tool (TOOL).
	
	/// <summary>
	/// Returns a list of frame IDs ordered by their sequence.
	/// </summary>
	public int[] GetFrames ()
	{
		int totalCells = 0;
		
		// Calculate size.
		foreach (FrameDataExtended frame in frames)
		{
			totalCells += frame.repeat;
		}
		
		int[] tempFrames = new int[totalCells];
		
		// Populate results array.
		totalCells = 0;
		
		foreach (FrameDataExtended frame in frames)
		{
			for (int index = 0; index < frame.repeat; index++)
			{
				tempFrames[totalCells++] = frame.tFrame;
			}
		}
		
		return tempFrames;
	}
	
	/// <summary>
	/// (TOOL) Initialize component.
	/// </summary>
	public void Initialize ()
	{
		// Initialize frames.
		
		foreach (FrameDataExtended frame in frames)
		{
			frame.tFrame = frame.frame;
			frame.name = tFrames[frame.tFrame].name;
			// Makes sure every frame is shown at least once.
			frame.repeat = Mathf.Max(frame.repeat, 1);
			frame.tInitialized = true;
		}
		
		// Done.
		
		tInitialized = true;
	}
	
	/// <summary>
	/// (TOOL) Refresh component.
	/// </summary>
	public void Refresh ()
	{
		// Refresh values.
		
		foreach (FrameDataExtended frame in frames)
		{
			frame.name = tFrames[frame.frame].name;
		}
	}
	
	/// <summary>
	/// (TOOL) Checks if anything has changed in the data.
	/// </summary>
	public bool CheckForChange ()
	{
		// Check frames.
		
		foreach (FrameDataExtended frame in frames)
		{
			frame.repeat = Mathf.Max(frame.repeat, 1);
			
			// Keeps the selection a valid index into tFrames before it is read below.
			frame.frame = Mathf.Clamp(frame.frame, 0, tFrames.Length - 1);
			
			if (!frame.tInitialized)
			{
				frame.tFrame = frame.frame;
				frame.name = tFrames[frame.tFrame].name;
				frame.tInitialized = true;
			}
			
			var data = tFrames[frame.frame];
			
			// A new selection takes its name from tFrames. With the selection unchanged, an edited
			// name is written back into the shared FrameData and the method returns at the first
			// such frame.
			if (frame.frame != frame.tFrame)
			{
				frame.tFrame = frame.frame;
				frame.name = data.name;
			}
			else if(frame.name != data.name)
			{
				data.name = frame.name;
				return true;
			}
		}
		
		// Done.
		
		return false;
	}
}

#endregion
