/*
 * Drives a button's fade, hover and press state from trigger events. Awake gives the parent's
 * "Button" and "Overlay" children private material copies, so color fades change only this button.
 * Update eases those colors each frame toward shown or hidden targets. The trigger callbacks set
 * the hover flag and the status that other code reads. A collider named "Touch" sets status to
 * Pushed while inside and to Released on exit. Any other collider counts as a hover: it plays the
 * sound once and brightens the overlay.
 */
using UnityEngine;

public class ButtonControl : MonoBehaviour
{
	[HideInInspector] public ButtonStatus status;
	[HideInInspector] public bool hide;
	[HideInInspector] public float damp = 1;
	public AudioClip mouseOverSound;

	Material _overlayMaterial, overlayMaterial;
	Material _buttonMaterial, buttonMaterial;

	bool stay;

	void Awake ()
	{
		MeshRenderer renderer;

		renderer = (MeshRenderer)transform.parent.Find("Button").GetComponentInChildren(typeof(MeshRenderer));
		_buttonMaterial = renderer.sharedMaterial;
		buttonMaterial = (Material)Instantiate(_buttonMaterial);
		renderer.sharedMaterial = buttonMaterial;

		renderer = (MeshRenderer)transform.parent.Find("Overlay").GetComponentInChildren(typeof(MeshRenderer));
		_overlayMaterial = renderer.sharedMaterial;
		overlayMaterial = (Material)Instantiate(_overlayMaterial);
		renderer.sharedMaterial = overlayMaterial;

		overlayMaterial.color = new Color(0.5f, 0.5f, 0.5f, 0);
		gameObject.AddComponent(typeof(AudioSource));
	}

	void Update ()
	{
		// The texture is copied from the shared original each frame, so a texture swapped on the
		// original still reaches the private copy.
		if (_buttonMaterial.mainTexture != buttonMaterial.mainTexture)
			buttonMaterial.mainTexture = _buttonMaterial.mainTexture;
		if (_overlayMaterial.mainTexture != overlayMaterial.mainTexture)
			overlayMaterial.mainTexture = _overlayMaterial.mainTexture;

		if (hide) {
			// The lerp factor is 8 × smoothDeltaTime × damp. At 60 fps with damp 1 that is about
			// 0.13 of the remaining gap per frame, and at 1 or more the color snaps to the target.
			buttonMaterial.color = Color.Lerp(buttonMaterial.color, new Color(0.5f, 0.5f, 0.5f, 0), 8 * Time.smoothDeltaTime * damp);
			overlayMaterial.color = Color.Lerp(overlayMaterial.color, new Color(0.5f, 0.5f, 0.5f, 0), 8 * Time.smoothDeltaTime * damp);
			return;
		}

		buttonMaterial.color = Color.Lerp(buttonMaterial.color, new Color(0.5f, 0.5f, 0.5f, 1), 8 * Time.smoothDeltaTime * damp);

		// While hovered, the overlay keeps the alpha that OnTriggerStay sets instead of fading
		// out.
		if (stay)
			return;
		overlayMaterial.color = Color.Lerp(overlayMaterial.color, new Color(0.5f, 0.5f, 0.5f, 0), 8 * Time.smoothDeltaTime * damp);
	}

	void OnTriggerStay (Collider other)
	{
		if (hide)
			return;

		if (other.name == "Touch")
		{
			status = ButtonStatus.Pushed;
			return;
		}

		// The sound plays only on the first frame of a hover, because stay is cleared only in
		// OnTriggerExit.
		if (!stay)
		{
			audio.clip = mouseOverSound;
			audio.Play();
		}
		stay = true;
		overlayMaterial.color = Color.Lerp(overlayMaterial.color, new Color(0.5f, 0.5f, 0.5f, 0.5f), 4 * Time.smoothDeltaTime);
	}

	void OnTriggerExit (Collider other)
	{
		// While hidden, a Touch exit leaves status unchanged, but other colliders still clear the
		// hover flag.
		if (hide && other.name == "Touch")
			return;

		if (other.name == "Touch")
		{
			status = ButtonStatus.Released;
			return;
		}

		stay = false;
	}
}
