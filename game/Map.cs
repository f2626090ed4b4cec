using UnityEngine;

public class Map : MonoBehaviour {
	/// <summary>
	/// The level just finished, set by Main before the map scene loads.
	/// </summary>
	public static int level;
}
