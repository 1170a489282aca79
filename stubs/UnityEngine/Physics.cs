// Stand-in for the Unity engine, which these machines lack: it simulates nothing, and a body keeps
// the velocity it was given and the force added to it.
namespace UnityEngine {
	public class Rigidbody : Component {
		public Vector3 velocity;
		// The sum of what AddForce was given.
		public Vector3 force;

		public void AddForce (Vector3 force) {
			this.force = this.force + force;
		}
	}



	public class Collider : Component {
		public PhysicMaterial sharedMaterial;
	}



	public class PhysicMaterial : Object {
	}



	public struct WheelHit {
		public Collider collider;
	}
}
