// Plain stand-in for the BG Curve spline package: a curve of straight segments, a cursor on it, and an object that follows the cursor.
using System.Collections.Generic;
using BansheeGz.BGSpline.Curve;
using UnityEngine;

namespace BansheeGz.BGSpline.Curve
{
	public interface BGCurvePointI
	{
		Vector3 PositionWorld { get; }
	}

	public class BGCurvePoint : BGCurvePointI
	{
		readonly BGCurve curve;
		readonly Vector3 positionLocal;

		public BGCurvePoint(BGCurve curve, Vector3 positionLocal)
		{
			this.curve = curve;
			this.positionLocal = positionLocal;
		}

		public Vector3 PositionWorld => curve.transform.TransformPoint(positionLocal);
	}

	public class BGCurve : MonoBehaviour
	{
		readonly List<BGCurvePointI> points = new List<BGCurvePointI>();
		public bool Closed;

		public BGCurvePointI[] Points => points.ToArray();
		public int PointsCount => points.Count;

		public void AddPoint(BGCurvePointI point) => points.Add(point);
	}
}

namespace BansheeGz.BGSpline.Components
{
	public class BGCcMath
	{
		readonly BGCurve curve;

		public BGCcMath(BGCurve curve) => this.curve = curve;

		// The corners in world space; a closed curve comes back to its first point.
		List<Vector3> corners()
		{
			var corners = new List<Vector3>();
			foreach (var point in curve.Points) corners.Add(point.PositionWorld);
			if (curve.Closed) corners.Add(corners[0]);
			return corners;
		}

		public float GetDistance()
		{
			var c = corners();
			float distance = 0;
			for (int i = 1; i < c.Count; i++) distance += Vector3.Distance(c[i - 1], c[i]);
			return distance;
		}

		public Vector3 CalcPositionByDistance(float distance)
		{
			var c = corners();
			for (int i = 1; i < c.Count; i++) {
				float length = Vector3.Distance(c[i - 1], c[i]);
				if (distance <= length) return Vector3.Lerp(c[i - 1], c[i], length > 0 ? distance / length : 0);
				distance -= length;
			}
			return c[c.Count - 1];
		}

		public Vector3 CalcPositionByClosestPoint(Vector3 point, out float distance)
		{
			var c = corners();
			Vector3 closest = c[0];
			float along = 0;
			distance = 0;
			for (int i = 1; i < c.Count; i++) {
				Vector3 segment = c[i] - c[i - 1];
				float length = segment.magnitude;
				Vector3 onSegment = c[i - 1] + segment * (length > 0 ? Mathf.Clamp01(Vector3.Dot(point - c[i - 1], segment) / (length * length)) : 0);
				if ((onSegment - point).sqrMagnitude < (closest - point).sqrMagnitude) {
					closest = onSegment;
					distance = along + Vector3.Distance(c[i - 1], onSegment);
				}
				along += length;
			}
			return closest;
		}
	}

	public class BGCcCursor : MonoBehaviour
	{
		float distance;

		public BGCcMath Math => new BGCcMath(GetComponent<BGCurve>());

		public float Distance { get => distance; set => distance = Mathf.Clamp(value, 0, Math.GetDistance()); }

		public float DistanceRatio { set => Distance = value * Math.GetDistance(); }

		public Vector3 CalculatePosition() => Math.CalcPositionByDistance(distance);
	}

	public class BGCcCursorObjectTranslate : MonoBehaviour
	{
		public Transform ObjectToManipulate;

		void Update()
		{
			if (ObjectToManipulate) ObjectToManipulate.position = GetComponent<BGCcCursor>().CalculatePosition();
		}
	}
}
