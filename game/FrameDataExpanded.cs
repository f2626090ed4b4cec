/*
 * A serializable record of a frame name with its pivot stored as separate X and Y floats.
 */
#pragma warning disable     // Deactivate all compiler warnings.

using UnityEngine;

#region Classes

/// <summary>
/// Expanded frame data.
/// </summary>
[System.Serializable]
public class FrameDataExpanded
{
	public string name;
	public float handleX;
	public float handleY;
}

#endregion
