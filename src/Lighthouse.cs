/*
 * Sweeps the spotlight along a BGCurve spline, pausing at each stop. It loops on a closed curve
 * and goes back and forth on an open one. Each wait and move is a LeanTween on this GameObject
 * that schedules the next, so cancelling it stops the cycle. After a chase the light is tweened
 * back and the cycle resumes.
 */
using UnityEngine;
using BansheeGz.BGSpline.Curve;
using BansheeGz.BGSpline.Components;
using System.Collections.Generic;

public class Lighthouse : MonoBehaviour
{
	public float speed = 200f;
	public float timePadding = 0.5f;
	public float timeBetweenPoints = 3;
    
	public BGCurve splineCurve;
	public AnimationCurve animationCurve;

    /// <summary>
    /// Holds the distance along the spline of each stop. When empty, Start fills in 0, each later
    /// control point's distance, then the full length, giving PointsCount + 1 entries.
    /// </summary>
    public List<float> splineDistantPoints = new List<float>();

	BGCcCursor splineCursor;
	BGCcCursorObjectTranslate splineObjectTranslate;

	int targetPoint;
	bool reverseDirection;
	bool midpoint;

	void Start()
	{
		splineCursor = splineCurve.GetComponent<BGCcCursor>();
		splineObjectTranslate = splineCurve.GetComponent<BGCcCursorObjectTranslate>();

        if (splineDistantPoints == null || splineDistantPoints.Count == 0)
        {
            splineDistantPoints.Add(0);
            for (int i = 1; i < splineCurve.PointsCount; i++)
            {
                BGCurvePointI point = splineCurve.Points[i];
                float pointDistance;
                splineCursor.Math.CalcPositionByClosestPoint(point.PositionWorld, out pointDistance);
                splineDistantPoints.Add(pointDistance);
            }
            splineDistantPoints.Add(splineCursor.Math.GetDistance());
        }

        splineCursor.Distance = 0;

		moveToNextPoint();
		
		NotificationServer.register("statechange Searchlight", searchlightStateChanged);
	}

	void OnDestroy()
	{
		NotificationServer.unregister("statechange Searchlight", searchlightStateChanged);
	}

	public void moveToNextPoint()
	{

		LeanTween.delayedCall(this.gameObject, timeBetweenPoints, () => {
			// get new target point
			if (reverseDirection) {
				targetPoint--;
			}
			else {
				targetPoint++;
			}
			
            
			if (targetPoint >= splineDistantPoints.Count) {
				if (splineCurve.Closed) {
					// it's a loop
					targetPoint = 1;
					// On a closed curve distance 0 is the same place as the full length, so the
					// cursor jumps back and heads to index 1.
					splineCursor.Distance = 0;
				}
				else {
					// it's a back and forth
					targetPoint = splineDistantPoints.Count - 2;
					// With 4 entries, stepping past index 3 lands on 2 and reverses travel.
					reverseDirection = !reverseDirection;
				}
			}
			else if (targetPoint < 0) {
				// back at the start, turn around
				targetPoint = 1;
				reverseDirection = !reverseDirection;
			}
			
			// start tween to new point
			midpoint = true;
			
			float startDistance = splineCursor.Distance;
			float endDistance = splineDistantPoints[targetPoint];
			float deltaDistance = Mathf.Abs(endDistance - startDistance);
			// Duration is distance over speed plus padding; e.g. 400 units at 200 gives 2.5 s with
			// the default 0.5 padding.
			LeanTween.value(this.gameObject, startDistance, endDistance, (deltaDistance / speed) + timePadding).setOnUpdate(val => splineCursor.Distance = val).setEase(animationCurve).setOnComplete(() => {
				// move to next point after this one is done
				midpoint = false;
				moveToNextPoint();
			});
		});
	}
	
	public void searchlightStateChanged()
	{
		// Passing false skips completion callbacks, so the cycle stops and midpoint keeps its
		// value.
		LeanTween.cancel(this.gameObject, false);
		
		if (Searchlight.state == Searchlight.SearchState.Chasing) {
			// turn off spotlight
			splineObjectTranslate.enabled = false;
		}
		else if (Searchlight.state == Searchlight.SearchState.Returning) {
			// turn on spotlight
			splineObjectTranslate.enabled = false;
			
			Vector3 objectBeforePos = splineObjectTranslate.ObjectToManipulate.position;
			Vector3 objectAfterPos = splineCursor.CalculatePosition();
			float deltaDistance = (objectAfterPos - objectBeforePos).magnitude;
			LeanTween.move(splineObjectTranslate.ObjectToManipulate.gameObject, objectAfterPos, (deltaDistance / speed) + timePadding).setEase(animationCurve).setOnComplete(() => {
				splineObjectTranslate.enabled = true;
				// Stepping back one undoes the increment that the next moveToNextPoint makes, so
				// an interrupted move resumes toward the same stop from the current distance.
				if (midpoint) {
					if (reverseDirection) {
						targetPoint++;
					}
					else {
						targetPoint--;
					}
				}
				
				moveToNextPoint();
				NotificationServer.notify("statechange Searchlight safe");
			});
		}
	}
}
