/*
 * Three button states; None is first, so it is the default value.
 */
using UnityEngine;

public enum ButtonStatus {
	None,
	Pushed,
	Released
}
