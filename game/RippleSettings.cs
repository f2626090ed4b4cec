using UnityEngine;

/// <summary>
/// Ripple FX component class.
/// </summary>
public class RippleSettings : Settings
{
	public float amplitude = 1f;
	public float frequency = 1f;
	public float speed = 1f;
	public bool deformX = true;
	public bool deformY = true;

	/// <summary>
	/// Returns a copy of this component's data.
	/// </summary>
	public override BackupData GetValues ()
	{
		return new BackupData() { valueA = amplitude, valueB = frequency, valueC = speed, deformX = deformX, deformY = deformY };
	}
	
	/// <summary>
	/// Overrides this component's data with specific values.
	/// </summary>
	public override void SetValues (BackupData values)
	{
		amplitude = values.valueA;
		frequency = values.valueB;
		speed = values.valueC;
		deformX = values.deformX;
		deformY = values.deformY;
	}
}
