/*
 * Holds one sprite frame's pivot, atlas rectangle and collider outline, and builds its render and
 * collider meshes from them. UpdateScreenSize must be called before BuildMeshes, since both scale
 * factors come from those static fields. Frames sort by id through IComparable. DestroyData
 * releases the meshes, and the next BuildMeshes call recreates them.
 */
#pragma warning disable     // Deactivate all compiler warnings.

using UnityEngine;
using System;

#region Classes

/// <summary>
/// Sprite frame information.
/// </summary>
[Serializable]
public class FrameData : IComparable
{
	#region Variables
	
	static float screenWidth;
	static float screenHeight;
	
	public string name;
	public Vector3 handle;
	
	[HideInInspector]
	public float id;
	[HideInInspector]
	public int width;
	[HideInInspector]
	public int height;
	[HideInInspector]
	public Mesh rendererMesh;
	[HideInInspector]
	public Mesh colliderMesh;
	/// <summary>
	/// Read as u, v, width, height of the frame's rectangle in the atlas.
	/// </summary>
	[HideInInspector]
	public float[] uv;
	[HideInInspector]
	public Vector3[] colliderVertices;
	[HideInInspector]
	public int[] colliderTriangles;
	
	#endregion

	#region Methods

	/// <summary>
	/// Comparison interface.
	/// </summary>
	int IComparable.CompareTo (object other)
	{
		FrameData otherInstance = (FrameData)other;
		
		// Larger.
		if (this.id > otherInstance.id)
		{
			return 1;
		}
		
		// Smaller.
		if (this.id < otherInstance.id)
		{
			return -1;
		}
		
		// Same.
		return 0;
	}

	/// <summary>
	/// (TOOL) Updates screen size.
	/// </summary>
	static public void UpdateScreenSize ()
	{
		screenWidth = (float)Screen.width / (Camera.main.aspect * 5f);	// 5 is roughly the number of pixels per unit distance in the screen.
		screenHeight = (float)Screen.height / 5f;
	}
	
	/// <summary>
	/// (TOOL) Updates local mesh data.
	/// </summary>
	public void BuildMeshes (string spriteName)
	{
		// The pivot as a fraction of the frame: for width 64 and handle.x 32 this is 0.5, so the
		// quad spans from -0.5 to 0.5 times uWidth around the pivot.
		float pixelU = handle.x / (float)width;
		float pixelV = handle.y / (float)height;
		
		float uWidth = (float)width / screenWidth;
		float vHeight = (float)height / screenHeight;

		Vector3[] vertices = new Vector3[4];
		
		vertices[0] = new Vector3(-pixelU * uWidth, -pixelV * vHeight, 0f);
		vertices[1] = new Vector3((1f - pixelU) * uWidth, -pixelV * vHeight, 0f);
		vertices[2] = new Vector3(-pixelU * uWidth, (1f - pixelV) * vHeight, 0f);
		vertices[3] = new Vector3((1f - pixelU) * uWidth, (1f - pixelV) * vHeight, 0f);
		
		Vector2[] uvs = new Vector2[4];
		
		uvs[0] = new Vector2(uv[0], uv[1]);
		uvs[1] = new Vector2(uv[0] + uv[2], uv[1]);
		uvs[2] = new Vector2(uv[0], uv[1] + uv[3]);
		uvs[3] = new Vector2(uvs[1].x, uvs[2].y);
		
		if (!rendererMesh)
		{
			rendererMesh = new Mesh();
		}
		
		rendererMesh.name = ("R." + spriteName + "." + name);
		rendererMesh.vertices = vertices;
		// Two triangles over corners 0 bottom-left, 1 bottom-right, 2 top-left and 3 top-right.
		rendererMesh.triangles = new int[] { 3, 1, 0, 3, 0, 2 };
		rendererMesh.uv = uvs;
		rendererMesh.RecalculateNormals();
		rendererMesh.Optimize();
		
		// Collider.
		
		if (colliderTriangles.Length == 0) { return; }
		
		vertices = new Vector3[colliderVertices.Length];
		int length = vertices.Length;
		
		for (int index = 0; index < length; index++)
		{
			// The collider points are offset by the same pivot fraction, so they are expected in
			// the 0 to 1 frame space.
			vertices[index] = new Vector3((colliderVertices[index].x - pixelU) * uWidth, (colliderVertices[index].y - pixelV) * vHeight, colliderVertices[index].z);
		}
		
		if (!colliderMesh)
		{
			colliderMesh = new Mesh();
		}
		
		colliderMesh.name = ("C." + spriteName + "." + name);
		colliderMesh.vertices = vertices;
		colliderMesh.triangles = colliderTriangles;
		// Zero UVs, one per vertex, so the UV count matches the vertex count.
		colliderMesh.uv = new Vector2[vertices.Length];
	}

	/// <summary>
	/// Destroys this instance's data.
	/// </summary>
	public void DestroyData ()
	{
		if (rendererMesh)
		{
			rendererMesh.Clear();
		}
		
		if (colliderMesh)
		{
			colliderMesh.Clear();
		}

		UnityEngine.Object.DestroyImmediate(rendererMesh);
		UnityEngine.Object.DestroyImmediate(colliderMesh);
		
		// Nulling both fields makes BuildMeshes create fresh meshes.
		rendererMesh = null;
		colliderMesh = null;
	}
	
	#endregion
}

#endregion
