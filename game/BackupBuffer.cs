using UnityEngine;

/// <summary>
/// One BackupData per deformation mode.
/// </summary>
[System.Serializable]
public class BackupBuffer
{
	public BackupData[] backups = new BackupData[System.Enum.GetValues(typeof(DFXMode)).Length];

	/// <summary>
	/// Returns the values stored for the mode, or null when there are none.
	/// </summary>
	public BackupData GetBackup (DFXMode mode)
	{
		return backups[(int)mode];
	}

	/// <summary>
	/// Stores the values under their deformationFx mode.
	/// </summary>
	public void SetBackup (BackupData data)
	{
		backups[(int)data.deformationFx] = data;
	}
}
