// Stand-in for the Unity engine's physics and cameras, written for this project (not Unity's code):
// bodies are spheres of their collider's radius, falling onto a flat floor, the table top at y = 0.
using System;

namespace UnityEngine {
	public class Collider : Component {
		public bool enabled = true;
		public float radius = 0.5f;
	}

	public class Collision {
	}

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1f;
		private bool _isKinematic;
		private bool _touching;
		private Vector3 _force, _torque;

		/// <summary>
		/// A kinematic body does not move by itself; making it kinematic stops it.
		/// </summary>
		public bool isKinematic {
			get { return _isKinematic; }
			set {
				_isKinematic = value;
				if (value)
					velocity = angularVelocity = Vector3.zero;
			}
		}

		public void AddForce(Vector3 force) {
			_force = _force + force;
		}

		public void AddTorque(float x, float y, float z) {
			_torque = _torque + new Vector3(x, y, z);
		}

		/// <summary>
		/// One physics step: forces, gravity, floor contact (bounce, then rolling friction), spin.
		/// </summary>
		internal void Step(float dt) {
			Vector3 force = _force, torque = _torque;
			_force = _torque = Vector3.zero;
			if (_isKinematic)
				return;
			velocity = velocity + (force / mass + Physics.gravity) * dt;
			angularVelocity = angularVelocity + torque * dt;
			Vector3 p = transform.position + velocity * dt;
			float radius = GetComponent<Collider>().radius;
			bool touching = p.y <= radius;
			if (touching) {
				p.y = radius;
				velocity.y = velocity.y < -2f ? -velocity.y * 0.3f : 0f;
				float damping = 1f - 4f * dt;
				velocity.x *= damping;
				velocity.z *= damping;
				angularVelocity = angularVelocity * damping;
				if (!_touching)
					gameObject.SendMessage("OnCollisionEnter", new Collision());
			}
			_touching = touching;
			transform.position = p;
			float spin = angularVelocity.magnitude;
			if (spin > 0f)
				transform.rotation = Quaternion.AngleAxis(spin * dt * 180f / (float)Math.PI, angularVelocity) * transform.rotation;
		}
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		/// <summary>
		/// The nearest enabled collider on the ray, in front of its origin.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit();
			hitInfo.distance = float.MaxValue;
			foreach (Component c in Player.Components) {
				Collider col = c as Collider;
				if (col == null || !col.enabled || !col.gameObject.live)
					continue;
				Vector3 to = col.transform.position - ray.origin;
				float along = Vector3.Dot(to, ray.direction);
				float miss = Vector3.Dot(to, to) - along * along;
				if (along < 0f || miss > col.radius * col.radius)
					continue;
				float distance = along - (float)Math.Sqrt(col.radius * col.radius - miss);
				if (distance < hitInfo.distance) {
					hitInfo.collider = col;
					hitInfo.distance = distance;
				}
			}
			return hitInfo.collider != null;
		}
	}

	public class Camera : Component {
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public float fieldOfView = 60f;

		/// <summary>
		/// A screen pixel through the camera's viewport (extrapolated outside it) to a perspective ray.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) {
			float w = rect.width * Screen.width, h = rect.height * Screen.height;
			float nx = (position.x - rect.x * Screen.width) / w * 2f - 1f;
			float ny = (position.y - rect.y * Screen.height) / h * 2f - 1f;
			float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			return new Ray(transform.position, transform.rotation * new Vector3(nx * tan * w / h, ny * tan, 1f));
		}
	}
}
