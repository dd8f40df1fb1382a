/*
 * While the searchlight is chasing, repeatedly flies a projectile along a BGCurve spline placed at
 * a random spot near the player. launchBoulder waits timeBetweenLaunches, places and scales the
 * spline, then tweens the cursor from start to end. On completion it calls itself again, and
 * isLaunching stops a second chain from starting.
 */
using BansheeGz.BGSpline.Curve;
using BansheeGz.BGSpline.Components;
using UnityEngine;

public class Catapult : MonoBehaviour
{
    public float speed = 600f;
    public float rotateSpeed = 200f;
    public float timePadding = 0.5f;
    public float timeBetweenLaunches = 0.5f;
    public float minScale = 0.3f;
    public float maxScale = 1f;
    public float randomFactor = 50f;

    public BGCurve splineCurve;
    public AnimationCurve animationCurve;

    public Transform player;

    BGCcCursor splineCursor;
    BGCcCursorObjectTranslate splineObjectTranslate;
    Vector3 originalScale;
    bool isLaunching;
    MeshRenderer meshRenderer;
	
	void Start ()
	{
		splineCursor = splineCurve.GetComponent<BGCcCursor>();
		splineObjectTranslate = splineCurve.GetComponent<BGCcCursorObjectTranslate>();
		// The projectile is shown only during a flight.
		meshRenderer = splineObjectTranslate.ObjectToManipulate.GetComponent<MeshRenderer>();
		meshRenderer.enabled = false;
		
		originalScale = splineCurve.transform.parent.localScale;
		
		NotificationServer.register("statechange Searchlight", searchlightStateChanged);
	}

	void OnDestroy()
	{
		NotificationServer.unregister("statechange Searchlight", searchlightStateChanged);
	}

	void Update()
	{
		// Spins the projectile about its local forward axis at rotateSpeed degrees per second.
		splineObjectTranslate.ObjectToManipulate.Rotate(Vector3.forward, Time.deltaTime * rotateSpeed);
    }

	public void searchlightStateChanged()
	{
		// Passing true runs the cancelled tweens' completion callbacks, so a flight cut short
		// still resets and clears isLaunching.
		LeanTween.cancel(splineObjectTranslate.ObjectToManipulate.gameObject, true);
		
		if (Searchlight.state == Searchlight.SearchState.Chasing) {
			launchBoulder();
		}
	}
	
	public void launchBoulder()
	{
		// Guards against a second chain starting; the chain in flight keeps its flag until it lands.
		if (Searchlight.state != Searchlight.SearchState.Chasing || isLaunching) {
			return;
		}
		
		isLaunching = true;
		LeanTween.delayedCall(splineObjectTranslate.ObjectToManipulate.gameObject, timeBetweenLaunches, () => {
			// The state may have changed during the delay; ending here clears the flag so a later
			// chase can start a new chain.
			if (Searchlight.state != Searchlight.SearchState.Chasing) {
				isLaunching = false;
				return;
			}
			
			meshRenderer.enabled = true;
			splineCursor.DistanceRatio = 0f;
			// With randomFactor 50 the spline lands within a 100 by 100 square centred on the
			// player.
			splineCurve.transform.parent.position = player.position + (Vector3.right * Random.Range(-randomFactor, randomFactor)) + (Vector3.forward * Random.Range(-randomFactor, randomFactor));
			splineCurve.transform.parent.localEulerAngles = Vector3.up * Random.Range(0f, 360f);
			splineCurve.transform.parent.localScale = new Vector3(Random.Range(minScale * originalScale.x, maxScale * originalScale.x), originalScale.y, originalScale.z);
			// Flight time is spline length over speed, shaped by animationCurve; e.g. 300 units at
			// 600 takes 0.5 s.
			LeanTween.value(splineObjectTranslate.ObjectToManipulate.gameObject, 0, 1, splineCursor.Math.GetDistance() / speed).setEase(animationCurve).setOnUpdate(val => splineCursor.DistanceRatio = val).setOnComplete(() => {
				splineCursor.DistanceRatio = 0f;
				isLaunching = false;
				meshRenderer.enabled = false;
				launchBoulder();
			});
		});
	}
}
