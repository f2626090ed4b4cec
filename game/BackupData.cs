using UnityEngine;

/// <summary>
/// Values of a deformation FX component, kept so they survive a change of mode.
/// </summary>
[System.Serializable]
public class BackupData
{
	public float valueA;
	public float valueB;
	public float valueC;
	public bool deformX;
	public bool deformY;
	public DFXMode deformationFx;
}
