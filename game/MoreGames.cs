/*
 * Static Show and Hide send ShowNow or HideNow to the GameObject of the most recently awakened
 * instance, and do nothing before any Awake.
 */
using UnityEngine;

public class moregames : MonoBehaviour
{
	private static moregames instance;
		
	private void Awake()
	{
		instance = this;
		enabled = false;
	}

	public static void Show()
	{
		if (instance != null)
		{
			// DontRequireReceiver means nothing is raised if no component on this GameObject
			// handles the message.
			instance.gameObject.SendMessage("ShowNow", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void Hide()
	{
		if (instance != null)
		{
			instance.gameObject.SendMessage("HideNow", SendMessageOptions.DontRequireReceiver);
		}
	}
}
