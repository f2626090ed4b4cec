/*
 * Three enum values, None, Scroll and Wave, numbered 0 to 2 in order.
 */
using UnityEngine;

public enum TFXMode
{
	None,
	Scroll,
	Wave
}
