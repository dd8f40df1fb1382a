/*
 * Follows the target from LateUpdate using an offset rotated about the vertical by offsetAngle.
 * The alternate offset is swapped in when the ray to the target first hits the obstruction layer.
 * Each axis is eased on its own, then the camera looks toward the target.
 */
using UnityEngine;

public class CustomSmoothFollow : MonoBehaviour
{

	public Transform target;

	public Vector3 damping;

	public float distance = -200.0f;

	public float height = 200.0f;

	public float altDistance = -100f;

	public float altHeight = 250f;

	public string layerToMask = "CameraObstruct";

	private int obstructLayer;

	[Range(0, 360)]
	public float offsetAngle=90;

	void Start()
	{
		// NameToLayer returns -1 for an unknown layer name, so the alternate offset is then never
		// used.
		obstructLayer = LayerMask.NameToLayer(layerToMask);
	}

	void LateUpdate()
	{
		// Early out if we don't have a target
		if (!target)
			return;

		var hdg = target.position.y + height;
		var vDist = target.position.z + distance;
		var hDist = target.position.x;
		var onAlt = false;

		var wantedPosition = new Vector3(hDist, hdg, vDist);

		// With offsetAngle 90 the (0, 200, -200) offset becomes (-200, 200, 0), so the camera sits
		// on the target's -x side.
		wantedPosition = RotatePointAroundPivot(wantedPosition, target.transform.position, offsetAngle);

		RaycastHit hit;
		if (Physics.Raycast(wantedPosition, target.position - wantedPosition, out hit, (target.position - wantedPosition).magnitude * 2) && hit.collider.gameObject.layer == obstructLayer) {
			onAlt = true;
		}

		if (onAlt) {
			wantedPosition.y = target.position.y + altHeight;
			wantedPosition.z = target.position.z + altDistance;
			wantedPosition.x = target.position.x;
			wantedPosition = RotatePointAroundPivot(wantedPosition, target.transform.position, offsetAngle);

		}

		var currentY = transform.position.y;
		var currentZ = transform.position.z;
		var currentX = transform.position.x;

		// The Lerp t is damping times deltaTime; e.g. 2 at 60 fps closes 1/30 of the gap per
		// frame.
		currentY = Mathf.Lerp(currentY, wantedPosition.y, damping.y * Time.deltaTime);
		currentZ = Mathf.Lerp(currentZ, wantedPosition.z, damping.z * Time.deltaTime);
		currentX = Mathf.Lerp(currentX, wantedPosition.x, damping.x * Time.deltaTime);

		transform.position = new Vector3(currentX,currentY,currentZ) ;

		var lookAtObj = target.position;
		// Using the camera's own z keeps the view direction in the x-y plane.
		lookAtObj.z = transform.position.z;
		transform.LookAt(lookAtObj);

	}

	Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, float angles)
	{
		Vector3 direction = point - pivot;
		direction = Quaternion.Euler(angles * Vector3.up) * direction;
		point = direction + pivot;
		return point;
	}
}
