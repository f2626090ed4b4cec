/*
 * Sizes and places an image to fill the camera view. Awake caches an exSprite if one is present.
 * Update then either sets the sprite's custom pixel size from the pixel-perfect camera's height
 * and the screen aspect, or scales and positions a mesh against the world-space edges of the first
 * camera. Outside the editor it runs one Update and then disables itself, while in edit mode it
 * keeps tracking changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ImageStretch : MonoBehaviour
{
	public ImageStretchEnum mode;
	public bool maintainAspectRatio;
	public ImageAlignmentEnum alignment;

	public bool customScale;
	public float x, y;

	public GameObject target;

	exSprite sprite;
	Transform trans;

	MeshFilter filter;

	public bool zAsVertical = true;

	void Awake()
	{
		sprite = GetComponent(typeof(exSprite)) as exSprite;
		trans = transform;
	}

	void Update()
	{
		if (sprite != null)
		     SpriteUpdate();
		else PlaneUpdate();

		if (!Application.isEditor)
			enabled = false;
	}
	
	void SpriteUpdate()
	{
		exPixelPerfectCamera PPC = sprite.renderCamera.GetComponent(typeof(exPixelPerfectCamera)) as exPixelPerfectCamera;
		sprite.customSize = mode != ImageStretchEnum.None;

		switch (mode)
		{
		case ImageStretchEnum.FitWidth:
			// Width in pixels is the camera height times the screen aspect. For example, a height
			// of 640 on a 1136×640 screen gives ceil(640 × 1.775) = 1136.
			sprite.width = Mathf.CeilToInt(PPC.height * ((float)Screen.width / (float)Screen.height));
			sprite.height = sprite.GetCurrentElement().trimRect.height;
			break;
		case ImageStretchEnum.FitHeight:
			sprite.width = sprite.GetCurrentElement().trimRect.width;
			sprite.height = PPC.height;
			break;
		case ImageStretchEnum.FitWidthAndHeight:
			sprite.width = Mathf.CeilToInt(PPC.height * ((float)Screen.width / (float)Screen.height));
			sprite.height = PPC.height;
			break;
		}
	}

	void PlaneUpdate()
	{
		// The mesh filter is found once and cached, taken from target when it is set, otherwise
		// from this object's children.
		if (filter == null)
		{
			if (target != null)
			     filter = target.GetComponentInChildren(typeof(MeshFilter)) as MeshFilter;
			else filter = GetComponentInChildren(typeof(MeshFilter)) as MeshFilter;
		}

		// Viewport (1,1,1) maps to the top-right corner at depth 1. For a camera centered on the
		// origin, bounds.x and bounds.y are half the visible width and height, so dividing them by
		// the mesh extents (also half sizes) gives the fill scale.
		Vector3 bounds = Camera.allCameras[0].ViewportToWorldPoint(Vector3.one);
		Vector3 meshBounds = filter.sharedMesh.bounds.extents;
		Vector3 scale;
		Vector3 position;
		Texture tex = filter.renderer.sharedMaterial.mainTexture;

		scale = Vector3.one;
		if (tex != null)
		{
			switch (mode)
			{
			case ImageStretchEnum.FitWidth:
				float widthScale = bounds.x / meshBounds.x;
				float heightScale;
				if (maintainAspectRatio)
				{
					// Height follows the texture aspect and is rounded up. With widthScale 3.2 and
					// a 512×256 texture, it becomes ceil(1.6) = 2.
					heightScale = Mathf.CeilToInt(widthScale * ((float)tex.height / (float)tex.width));
				}
				else
				{
					// zAsVertical takes the z extent as the height, for meshes that lie flat in
					// the XZ plane.
					heightScale = bounds.y / (zAsVertical ? meshBounds.z : meshBounds.y);
					heightScale = Mathf.CeilToInt(heightScale * ((float)tex.height / (float)Screen.height));
				}
				scale = new Vector3(widthScale, heightScale, 1);
				break;
			case ImageStretchEnum.FitHeight:
				heightScale = bounds.y / (zAsVertical ? meshBounds.z : meshBounds.y);
				if (maintainAspectRatio)
				{
					widthScale = Mathf.CeilToInt(heightScale * ((float)tex.width / (float)tex.height));
				}
				else
				{
					widthScale = bounds.x / meshBounds.x;
					widthScale = Mathf.CeilToInt(widthScale * ((float)tex.width / (float)Screen.width));
				}
				
				scale = new Vector3(widthScale, heightScale, 1);
				break;
			case ImageStretchEnum.FitWidthAndHeight:
				if (maintainAspectRatio)
				{
					// With aspect kept, it fits along the wider view axis and derives the other
					// axis from the texture.
					if (bounds.x > bounds.y)
					{
						widthScale = bounds.x / meshBounds.x;
						heightScale = Mathf.CeilToInt(widthScale * ((float)tex.height / (float)tex.width));
					}
					else
					{
						heightScale = bounds.y / (zAsVertical ? meshBounds.z : meshBounds.y);
						widthScale = Mathf.CeilToInt(heightScale * ((float)tex.width / (float)tex.height));
					}

					scale = new Vector3(widthScale, heightScale, 1);
				}
				else scale = new Vector3(bounds.x / meshBounds.x, bounds.y / (zAsVertical ? meshBounds.z : meshBounds.y), 1);
				break;
			}
		}

		position = trans.position;
		// The image is centered horizontally, and its depth is kept.
		position.x = 0;

		if (customScale)
		{
			scale.x *= x;
			scale.y *= y;
		}

		switch (alignment)
		{
		case ImageAlignmentEnum.Top:
			// The center is placed one scaled half-height below the top edge, so the mesh's top
			// meets the top of the view.
			position.y = bounds.y - (scale.y * (zAsVertical ? meshBounds.z : meshBounds.y));
			break;
		case ImageAlignmentEnum.Bottom:
			position.y = -bounds.y + (scale.y * (zAsVertical ? meshBounds.z : meshBounds.y));
			break;
		default:
			position.y = 0;
			break;
		}

		trans.position = position;
		trans.localScale = scale;
	}
}
