using UnityEngine;

/// <summary>
/// Disturb FX component class.
/// </summary>
public class DisturbSettings : Settings
{
	public float amplitude = 1f;
	public float variation = 1f;
	public float speed = 1f;
	public bool deformX = true;
	public bool deformY = true;

	/// <summary>
	/// Returns a copy of this component's data.
	/// </summary>
	public override BackupData GetValues ()
	{
		// The fields map to amplitude, variation and speed in that order. DFX.GenerateDeform
		// multiplies valueC by time.
		return new BackupData() { valueA = amplitude, valueB = variation, valueC = speed, deformX = deformX, deformY = deformY };
	}
	
	/// <summary>
	/// Overrides this component's data with specific values.
	/// </summary>
	public override void SetValues (BackupData values)
	{
		amplitude = values.valueA;
		variation = values.valueB;
		speed = values.valueC;
		deformX = values.deformX;
		deformY = values.deformY;
	}
}
