/*
 * Floats a Rigidbody: each OnWaterStay call adds an upward force that grows with depth to the
 * power 1.5 and damps vertical speed. pushObject is a coroutine that pushes the body horizontally
 * away from a point for a set time.
 */
using UnityEngine;
using System.Collections;
 
[RequireComponent(typeof(Rigidbody))]
public class BuoyantObject : WaterObject
{
    protected Rigidbody rb;
    private float airDrag;
 
    [Tooltip("How fast object will raise into the ")]
    public float BouancyValue = 5f;

    [Tooltip("Local point, at which the object floats within the water")]
    public Vector3 BouancyPoint = Vector3.zero;
 
    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        airDrag = rb.drag;
    }
 
    public override void OnWaterStay(WaterController water, float waveHeight)
    {
        Vector3 bouancyPosition = transform.position;
        bouancyPosition.y = water.transform.position.y + waveHeight;
 
        // Depth is the distance from the scaled float point to the wave surface above the object;
        // e.g. depth 4 gives 4^1.5 = 8, times BouancyValue 5 = 40 upward.
        float depth = Vector3.Distance(transform.position + BouancyPoint * transform.lossyScale.magnitude, bouancyPosition);
        Vector3 waterBouancy = Vector3.up * BouancyValue * Mathf.Pow(depth, 1.5f);
        // No lift is applied while the float point is above the surface.
        if (bouancyPosition.y < gameObject.transform.position.y + BouancyPoint.y * transform.lossyScale.y)
        {
            waterBouancy = Vector3.zero;
        }
        rb.AddForce(waterBouancy);
 
        // Reduced vertical velocity
        Vector3 vel = rb.velocity;
        // Keeping 90% of vertical speed per call damps bobbing.
        vel.y *= 0.9f;
        rb.velocity = vel;
    }
 
    public override void OnWaterEnter(WaterController water)
    {
    }
 
    public override void OnWaterExit(WaterController water)
    {
    }
 
    public virtual IEnumerator pushObject(Vector3 point, float power, float totalTime)
    {
        Vector3 dir = transform.position - point;
        dir = Vector3.ProjectOnPlane(dir, Vector3.up);
        // A point straight above or below gives a zero direction, so no force is applied.
        dir.Normalize();
        var elapsedTime = 0.0f;

        while (elapsedTime < totalTime)
        {
            var force = dir * power * Time.deltaTime;
            rb.AddForce(force);
            yield return new WaitForEndOfFrame();
            elapsedTime += Time.deltaTime;
        }
    }

    public void BuoyancyCalc()
    {

    }
}
