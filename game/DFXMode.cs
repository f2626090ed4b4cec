/*
 * Selects Tile's deformation; None skips offset generation, other values pass to DFX.
 */
using UnityEngine;

public enum DFXMode
{
	None,
	Ripple,
	Disturb
}
