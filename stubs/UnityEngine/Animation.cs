// Stand-in for the Unity engine, which these machines lack: it animates nothing, and keeps what
// the scripts hand to the animation and to the IK pass.
using System.Collections.Generic;

namespace UnityEngine {
	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }



	public class Animator : Component {
		public Vector3 bodyPosition;
		public Quaternion bodyRotation;
		public Vector3 lookAtPosition;
		// Overall, body, head, eyes and clamp, as SetLookAtWeight was given them.
		public float[] lookAtWeight;
		private readonly Dictionary<AvatarIKGoal, Vector3> ikPosition = new Dictionary<AvatarIKGoal, Vector3>();
		private readonly Dictionary<AvatarIKGoal, Quaternion> ikRotation = new Dictionary<AvatarIKGoal, Quaternion>();
		private readonly Dictionary<AvatarIKGoal, float> ikPositionWeight = new Dictionary<AvatarIKGoal, float>();
		private readonly Dictionary<AvatarIKGoal, float> ikRotationWeight = new Dictionary<AvatarIKGoal, float>();

		public void SetLookAtPosition (Vector3 lookAtPosition) {
			this.lookAtPosition = lookAtPosition;
		}

		public void SetLookAtWeight (float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight) {
			lookAtWeight = new[] { weight, bodyWeight, headWeight, eyesWeight, clampWeight };
		}

		public void SetIKPosition (AvatarIKGoal goal, Vector3 goalPosition) {
			ikPosition[goal] = goalPosition;
		}

		public void SetIKRotation (AvatarIKGoal goal, Quaternion goalRotation) {
			ikRotation[goal] = goalRotation;
		}

		public void SetIKPositionWeight (AvatarIKGoal goal, float value) {
			ikPositionWeight[goal] = value;
		}

		public void SetIKRotationWeight (AvatarIKGoal goal, float value) {
			ikRotationWeight[goal] = value;
		}

		public Vector3 GetIKPosition (AvatarIKGoal goal) {
			return ikPosition.GetValueOrDefault(goal);
		}

		public Quaternion GetIKRotation (AvatarIKGoal goal) {
			return ikRotation.GetValueOrDefault(goal);
		}

		public float GetIKPositionWeight (AvatarIKGoal goal) {
			return ikPositionWeight.GetValueOrDefault(goal);
		}

		public float GetIKRotationWeight (AvatarIKGoal goal) {
			return ikRotationWeight.GetValueOrDefault(goal);
		}
	}



	public class Animation : Component {
		private string fadingTo;

		public void CrossFade (string animation, float fadeLength) {
			fadingTo = animation;
		}

		public bool IsPlaying (string name) {
			// In Unity, IsPlaying also stays true for the animation fading out until the fade
			// ends, and a name with no clip never plays. Here only the name last given to
			// CrossFade counts, at once.
			return fadingTo == name;
		}
	}



	public struct Keyframe {
		public float time;
		public float value;

		public Keyframe (float time, float value) {
			this.time = time;
			this.value = value;
		}
	}



	// Linear between its keys, and clamped at the ends.
	public class AnimationCurve {
		public Keyframe[] keys;

		public AnimationCurve (params Keyframe[] keys) {
			this.keys = keys;
		}

		/// <summary>
		/// Unity interpolates along the keys' tangents, which Keyframe(time, value) leaves at zero,
		/// so its values between keys ease rather than follow straight lines.
		/// </summary>
		public float Evaluate (float time) {
			if (keys.Length == 0) {
				return 0;
			}
			int i = 0;
			while (i < keys.Length - 1 && time > keys[i + 1].time) {
				i++;
			}
			if (i == keys.Length - 1 || time <= keys[i].time) {
				return keys[i].value;
			}
			return Mathf.Lerp(keys[i].value, keys[i + 1].value, (time - keys[i].time) / (keys[i + 1].time - keys[i].time));
		}
	}
}
