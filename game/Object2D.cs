using UnityEngine;

/// <summary>
/// Base component of the toolkit's meshes (Sprite, Tile).
/// </summary>
public class Object2D : MonoBehaviour
{
	/// <summary>
	/// Material given to a renderer that has none.
	/// </summary>
	public Material defaultMaterial;
}
