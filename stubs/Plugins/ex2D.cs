// Stand-in for the ex2D sprite plug-in (exSprite, exSpriteFont, exPixelPerfectCamera): components
// that hold the values the project sets; nothing is drawn.
using UnityEngine;

public class exSprite : MonoBehaviour
{
	public class Element
	{
		public Rect trimRect;
	}

	public Camera renderCamera;
	public bool customSize;
	public float width;
	public float height;
	public Element element = new Element();

	public Element GetCurrentElement() { return element; }
}

public class exSpriteFont : MonoBehaviour
{
	public string text = "";
	public Color topColor = new Color(1, 1, 1, 1);
	public Color botColor = new Color(1, 1, 1, 1);
	public Color outlineColor = new Color(0, 0, 0, 1);
}

public class exPixelPerfectCamera : MonoBehaviour
{
	public float height;
}
