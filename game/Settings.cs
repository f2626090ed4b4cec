using UnityEngine;

/// <summary>
/// Base of the deformation FX components; DFX reads and writes their values through BackupData.
/// </summary>
public abstract class Settings : MonoBehaviour
{
	/// <summary>
	/// Returns a copy of this component's data.
	/// </summary>
	public abstract BackupData GetValues ();
	
	/// <summary>
	/// Overrides this component's data with specific values.
	/// </summary>
	public abstract void SetValues (BackupData values);
}
