/*
 * Three image alignment choices; Center is first and so the default value.
 */
using UnityEngine;

public enum ImageAlignmentEnum {
	Center,
	Top,
	Bottom,
}
