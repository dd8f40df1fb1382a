// Plain stand-in for Unity's physics: gravity and forces, axis-aligned boxes, their contacts, and rays.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Moves rigidbodies, reports contacts between the enabled boxes of active objects as messages
	/// each step, and casts rays against those boxes.
	/// </summary>
	public enum ForceMode { Force, Impulse }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float drag;
		public float mass = 1;
		public bool useGravity = true;
		Vector3 force;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Impulse) velocity += force / mass;
			else this.force += force;
		}

		internal void integrate()
		{
			if (useGravity) velocity += Physics.gravity * Time.deltaTime;
			velocity += force / mass * Time.deltaTime;
			force = Vector3.zero;
			velocity *= Mathf.Clamp01(1 - drag * Time.deltaTime);
			transform.position += velocity * Time.deltaTime;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>
		/// These bounds stay axis-aligned and ignore rotation, unlike Unity's BoxCollider, which
		/// turns with its transform.
		/// </summary>
		internal Vector3 min => transform.TransformPoint(center) - Vector3.Scale(size, transform.lossyScale) / 2;
		internal Vector3 max => transform.TransformPoint(center) + Vector3.Scale(size, transform.lossyScale) / 2;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Vector3 relativeVelocity;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		internal static HashSet<(BoxCollider, BoxCollider)> contacts = new HashSet<(BoxCollider, BoxCollider)>();

		static List<BoxCollider> boxes()
		{
			var found = new List<BoxCollider>();
			foreach (var gameObject in Engine.objects) {
				foreach (var component in gameObject.components) {
					if (gameObject.activeInHierarchy && component is BoxCollider box && box.enabled) found.Add(box);
				}
			}
			return found;
		}

		internal static void step()
		{
			foreach (var gameObject in Engine.objects) {
				var body = gameObject.GetComponent<Rigidbody>();
				if (body && gameObject.activeInHierarchy) body.integrate();
			}
			var all = boxes();
			// Each box's corners once a step, not once for each pair.
			List<Vector3> min = all.ConvertAll(box => box.min), max = all.ConvertAll(box => box.max);
			var touching = new HashSet<(BoxCollider, BoxCollider)>();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					BoxCollider a = all[i], b = all[j];
					if (a.gameObject != b.gameObject && min[i].x <= max[j].x && min[j].x <= max[i].x && min[i].y <= max[j].y && min[j].y <= max[i].y && min[i].z <= max[j].z && min[j].z <= max[i].z) touching.Add((a, b));
				}
			}
			foreach (var (a, b) in touching) {
				bool old = contacts.Contains((a, b));
				if (a.isTrigger || b.isTrigger) {
					trigger(a, b, old ? "OnTriggerStay" : "OnTriggerEnter");
				}
				else if (!old) {
					// Sent even when neither box has a Rigidbody, and the boxes are never pushed
					// apart, unlike Unity, which needs a Rigidbody and resolves the contact.
					Engine.sendAll(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject, relativeVelocity = velocity(a) - velocity(b) });
					Engine.sendAll(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject, relativeVelocity = velocity(b) - velocity(a) });
				}
			}
			foreach (var (a, b) in contacts) {
				if (!touching.Contains((a, b)) && (a.isTrigger || b.isTrigger)) trigger(a, b, "OnTriggerExit");
			}
			contacts = touching;
		}

		static void trigger(Collider a, Collider b, string message)
		{
			Engine.sendAll(a.gameObject, message, b);
			Engine.sendAll(b.gameObject, message, a);
		}

		static Vector3 velocity(Collider collider)
		{
			var body = collider.GetComponent<Rigidbody>();
			return body ? body.velocity : Vector3.zero;
		}

		/// <summary>
		/// Finds the nearest box that the ray meets within maxDistance.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit { distance = maxDistance };
			direction.Normalize();
			foreach (var box in boxes()) {
				float near = 0, far = hitInfo.distance;
				Vector3 min = box.min, max = box.max;
				for (int axis = 0; axis < 3 && near <= far; axis++) {
					if (Mathf.Abs(direction[axis]) < 1e-8f) {
						if (origin[axis] < min[axis] || origin[axis] > max[axis]) near = float.PositiveInfinity;
						continue;
					}
					float t1 = (min[axis] - origin[axis]) / direction[axis], t2 = (max[axis] - origin[axis]) / direction[axis];
					near = MathF.Max(near, MathF.Min(t1, t2));
					far = MathF.Min(far, MathF.Max(t1, t2));
				}
				// A ray that starts inside a box hits it at distance 0 here, whereas Unity skips
				// colliders that contain the ray's origin.
				if (near <= far) hitInfo = new RaycastHit { collider = box, distance = near };
			}
			return hitInfo.collider != null;
		}
	}

	public struct LayerMask
	{
		/// <summary>
		/// Reads the layer names from the project's ProjectSettings/TagManager.asset; an unknown name gives -1.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			var lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"));
			int layers = Array.FindIndex(lines, line => line.Trim() == "layers:");
			for (int i = layers + 1; i < lines.Length && lines[i].Trim().StartsWith("-"); i++) {
				if (lines[i].Trim().Substring(1).Trim() == layerName) return i - layers - 1;
			}
			return -1;
		}
	}
}
