#pragma warning disable     // Deactivate all compiler warnings.

using UnityEngine;

#region Classes

[System.Serializable]
public class FrameDataExtended
{
	public int frame;					// Frame index.
	public string name;					// Frame name.
	/// <summary>
	/// AnimationData's Initialize and CheckForChange raise values below one to one.
	/// </summary>
	public int repeat;					// How many times to repeat this frame.
	
	[HideInInspector]
	public bool tInitialized;			// Customizations initialized? (TOOL).
	[HideInInspector]
	public int tFrame;					// Current frame selection (TOOL).
}

#endregion
