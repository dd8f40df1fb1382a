/*
 * On entering water, asks the water to make a wave at its position using its splash radius and
 * power.
 */
using UnityEngine;

public abstract class HeavyObject : WaterObject
{
    public float splashRadius;
    public float splashPower;

    public override void OnWaterEnter(WaterController water)
    {
        Debug.Log("creating wave");
        water.CreateWave(transform.position, splashRadius, splashPower);

    }
}
