using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The sea: its trigger tells each WaterObject when it enters, stays in and leaves the water, and its
/// waves push the floating bodies away and raise the water around them for a while.
/// </summary>
public class WaterController : MonoBehaviour
{
	public float waveTime = 2f;
	public float waveHeight = 2f;

	List<WaterObject> inWater = new List<WaterObject>();
	List<(Vector3 position, float radius, float endTime)> waves = new List<(Vector3, float, float)>();

	void OnTriggerEnter(Collider other)
	{
		var waterObject = other.GetComponent<WaterObject>();
		if (!waterObject) return;
		inWater.Add(waterObject);
		waterObject.OnWaterEnter(this);
	}

	void OnTriggerStay(Collider other)
	{
		var waterObject = other.GetComponent<WaterObject>();
		if (waterObject) waterObject.OnWaterStay(this, getWaveHeight(other.transform.position));
	}

	void OnTriggerExit(Collider other)
	{
		var waterObject = other.GetComponent<WaterObject>();
		if (!waterObject) return;
		inWater.Remove(waterObject);
		waterObject.OnWaterExit(this);
	}

	public void CreateWave(Vector3 position, float radius, float power)
	{
		waves.Add((position, radius, Time.time + waveTime));
		foreach (var waterObject in inWater) {
			var floating = waterObject as BuoyantObject;
			if (floating && horizontalDistance(floating.transform.position, position) < radius) {
				floating.StartCoroutine(floating.pushObject(position, power, waveTime));
			}
		}
	}

	/// <summary>
	/// Height of the water above its calm surface: each running wave raises it most at its centre,
	/// down to nothing at its radius.
	/// </summary>
	public float getWaveHeight(Vector3 point)
	{
		waves.RemoveAll(wave => wave.endTime <= Time.time);
		float height = 0;
		foreach (var wave in waves) {
			float distance = horizontalDistance(point, wave.position);
			if (distance < wave.radius) {
				height += waveHeight * (1 - distance / wave.radius);
			}
		}
		return height;
	}

	float horizontalDistance(Vector3 a, Vector3 b)
	{
		return Vector3.ProjectOnPlane(a - b, Vector3.up).magnitude;
	}
}
