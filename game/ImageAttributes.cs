using UnityEngine;

/// <summary>
/// The image a mesh shows: its material, its size in pixels, and the handle (pivot) as a fraction
/// of that size.
/// </summary>
[System.Serializable]
public class ImageAttributes
{
	public Material material;
	public int width;
	public int height;
	public Vector2 handle;

	/// <summary>
	/// Takes the size of the material's texture; true when it changed.
	/// </summary>
	public bool Update ()
	{
		if (material == null || material.mainTexture == null) { return false; }

		Texture texture = material.mainTexture;
		if (texture.width == width && texture.height == height) { return false; }

		width = texture.width;
		height = texture.height;
		return true;
	}
}
