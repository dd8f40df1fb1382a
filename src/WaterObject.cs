using UnityEngine;

/// <summary>
/// Anything the sea reports to as it enters, stays in and leaves the water.
/// </summary>
public abstract class WaterObject : MonoBehaviour
{
	public abstract void OnWaterEnter(WaterController water);

	public abstract void OnWaterStay(WaterController water, float waveHeight);

	public abstract void OnWaterExit(WaterController water);
}
