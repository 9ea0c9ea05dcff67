// Stand-in for the game engine's physics (UnityEngine), kept plain: bodies move as points under
// their forces and gravity without turning, and rays hit axis-aligned boxes.
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public float mass = 1f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public Vector3 centerOfMass;
		private Vector3 force;

		/// <summary>Adds the force for the next step; its turning effect is not simulated.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			this.force += force;
		}

		internal void Step(float step)
		{
			velocity += (force / mass + Physics.gravity) * step;
			transform.position += velocity * step;
			force = Vector3.zero;
		}
	}

	public class Collider : Component
	{
	}

	public class SphereCollider : Collider
	{
	}

	/// <summary>Host: an axis-aligned box around its object's position.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
	}

	public struct WheelHit
	{
		public Vector3 point;
		public float sidewaysSlip;
	}

	/// <summary>The engine's own wheel: plain values, and a ground hit that the host sets.</summary>
	public class WheelCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float suspensionDistance = 0.1f;
		public float steerAngle;
		public float rpm;
		public bool isGrounded;
		public WheelHit groundHit;

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = groundHit;
			return isGrounded;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static void Simulate(float step)
		{
			foreach (GameObject o in GameObject.scene.ToList()) {
				if (o.inPlay && o.rigidbody != null) {
					o.rigidbody.Step(step);
				}
			}
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
		}

		/// <summary>The nearest box in play that the ray enters within maxDistance; a box holding the origin is not hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			float nearest = maxDistance;
			foreach (GameObject o in GameObject.scene) {
				BoxCollider box = o.GetComponent<BoxCollider>();
				if (box == null || !o.inPlay) {
					continue;
				}
				Vector3 min = o.transform.position + box.center - box.size / 2f;
				Vector3 max = min + box.size;
				float enter = float.MinValue, exit = float.MaxValue;
				Vector3 normal = Vector3.zero;
				for (int axis = 0; axis < 3; axis++) {
					float from = Axis(ray.origin, axis), d = Axis(ray.direction, axis);
					float low = Axis(min, axis), high = Axis(max, axis);
					if (System.Math.Abs(d) < 1e-8f) {
						if (from < low || from > high) {
							exit = float.MinValue;
						}
						continue;
					}
					float t1 = (low - from) / d, t2 = (high - from) / d;
					if (System.Math.Min(t1, t2) > enter) {
						enter = System.Math.Min(t1, t2);
						normal = SetAxis(Vector3.zero, axis, -System.Math.Sign(d));
					}
					exit = System.Math.Min(exit, System.Math.Max(t1, t2));
				}
				if (enter > 0f && enter <= exit && enter <= nearest) {
					nearest = enter;
					hitInfo = new RaycastHit { collider = box, point = ray.origin + ray.direction * enter, normal = normal, distance = enter };
				}
			}
			return hitInfo.collider != null;
		}

		private static float Axis(Vector3 v, int axis)
		{
			return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
		}

		private static Vector3 SetAxis(Vector3 v, int axis, float value)
		{
			if (axis == 0) v.x = value; else if (axis == 1) v.y = value; else v.z = value;
			return v;
		}
	}
}
