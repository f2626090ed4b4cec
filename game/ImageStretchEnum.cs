/*
 * Four image stretch modes; None is first, so it is the default.
 */
using UnityEngine;

public enum ImageStretchEnum {
	None,
	FitWidth,
	FitHeight,
	FitWidthAndHeight
}
