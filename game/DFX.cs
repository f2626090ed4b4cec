/*
 * Builds per-vertex 2D offsets over a grid for the Ripple or Disturb effect. The effect's values
 * come from a Settings component as BackupData. AddSettingsScript finds or adds the component for
 * a mode and can restore saved values into it. GenerateDeform reads those values each call. For
 * each offset it takes a point on a circle of radius valueA (amplitude), projects it with
 * Camera.main to viewport space, and recentres it by subtracting 0.5.
 */
using UnityEngine;

/// <summary>
/// (INTERNAL LIBRARY USE ONLY)
/// Vertex Deform FX library.
/// </summary>
static internal class DFX
{
	/// <summary>
	/// Returns a copy of the Settings data object.
	/// </summary>
	static public BackupData GetSettingsValues (Settings fxSettings)
	{
		// Unity's bool test also fails for a destroyed component, which then yields default
		// values.
		if (fxSettings)
		{
			return fxSettings.GetValues();
		}
		
		// Done.
		
		return new BackupData();
	}
	
	/// <summary>
	/// Adds a specific deform function component script.
	/// </summary>
	static public Settings AddSettingsScript (DFXMode mode, GameObject obj, BackupData backup)
	{
		Settings fxSettings;
		
		switch (mode)
		{
			case DFXMode.Ripple:
				fxSettings = (Settings)obj.GetComponent(typeof (RippleSettings));
				if (fxSettings == null) { fxSettings = (Settings)obj.AddComponent(typeof (RippleSettings)); }
				
				break;
				
			case DFXMode.Disturb:
				fxSettings = (Settings)obj.GetComponent(typeof (DisturbSettings));
				if (fxSettings == null) { fxSettings = (Settings)obj.AddComponent(typeof (DisturbSettings)); }
				
				break;
				
			default:
				// Any other mode adds nothing and returns before backup values are applied.
				return null;

		}
		
		// Initialize values.
		
		if (backup != null) { fxSettings.SetValues(backup); }

		// Done.
		
		return fxSettings;
	}
	
	/// <summary>
	/// Calculates a deform position array according to the selected deform function.
	/// </summary>
	static public Vector2[] GenerateDeform (DFXMode mode, Settings fxSettings, int width, int height)
	{
		BackupData settings = fxSettings.GetValues();
		// Scaling speed by elapsed time makes the phase advance each frame.
		settings.valueC *= Time.time;
		
		Vector2 convertPoint;
		Vector2[] deform;
		
		// A grid of width×height cells has one more vertex per side: 2×3 cells give 3×4 = 12
		// offsets.
		width++;
		height++;
		
		deform = new Vector2[width * height];

		switch (mode)
		{
			case DFXMode.Ripple:
			{
				// Clamped into the range 0 to 0.25.
				settings.valueB = Mathf.Clamp01(settings.valueB) * .25f;
				
				if (settings.deformX)
				{
					float heightDivisor = (height - 1) / settings.valueB;
					
					for (int index = 0; index < height; index++)
					{
						// With valueB 1 (so 0.25) and height 5, the divisor is 4/0.25 = 16; row 2
						// then gets 2×0.25/16×360 = 11.25 plus the phase.
						float offset = index * settings.valueB / heightDivisor * 360f + settings.valueC;
						Vector3 point3D = new Vector3(Mathf.Cos(offset), Mathf.Sin(offset), 0f) * settings.valueA;
						
						point3D = Camera.main.WorldToViewportPoint(point3D);
						convertPoint = new Vector2(point3D.x - .5f, point3D.y - .5f);
						
						int offsetIndex = index * width;
						
						for (int wIndex = 0; wIndex < width; wIndex++)
						{
							deform[offsetIndex + wIndex] = convertPoint;
						}
					}
				}
				
				if (settings.deformY)
				{
					float widthDivisor = (width - 1) / settings.valueB;
					
					for (int wIndex = 0; wIndex < width; wIndex++)
					{
						float offset = wIndex * settings.valueB / widthDivisor * 360f + settings.valueC;
						Vector3 point3D = new Vector3(Mathf.Cos(offset), Mathf.Sin(offset), 0f) * settings.valueA;
						
						point3D = Camera.main.WorldToViewportPoint(point3D);
						convertPoint = new Vector2(point3D.x - .5f, point3D.y - .5f);
						
						for (int index = 0; index < height; index++)
						{
							// Added onto the row offsets; when deformX is off the rows start at
							// zero, so only this column wave remains.
							deform[index * width + wIndex] += convertPoint;
						}	
					}
				}
				
				break;
			}
			
			case DFXMode.Disturb:
			{
				for (int index = 0; index < height; index++)
				{
					int offsetIndex = index * width;
					
					for (int wIndex = 0; wIndex < width; wIndex++)
					{
						// The angle depends on wIndex + index, so vertices on the same
						// anti-diagonal share one offset.
						float offset = (wIndex + index) * settings.valueB * 360f + settings.valueC;
						Vector3 point3D = new Vector3(Mathf.Cos(offset), Mathf.Sin(offset), 0f) * settings.valueA;
						
						point3D = Camera.main.WorldToViewportPoint(point3D);
						convertPoint = new Vector2(point3D.x - .5f, point3D.y - .5f);
						
						deform[offsetIndex + wIndex] = convertPoint;
					}
				}
				
				break;
			}
		}

		// Done.
		
		return deform;
	}
}
