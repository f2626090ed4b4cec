// Stand-in for the more-games panel plug-in: the component on the moregames object that takes the
// ShowNow and HideNow messages; it remembers whether the panel shows.
using UnityEngine;

public class MoreGamesPanel : MonoBehaviour
{
	public bool showing;

	void ShowNow() { showing = true; }
	void HideNow() { showing = false; }
}
