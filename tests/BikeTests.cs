/*
 * Checks the bike scripts on a fresh scene: when the crash zone hands the bike to the ragdoll,
 * when the jump zone poses the rider, where the rider's IK goals come from, which body the ragdoll
 * pushes, and how the swingarm follows the rear wheel. The constructor runs after Scene has
 * emptied the scene and reset the clock. It links a bike and a ragdoll to a LevelManager. Each
 * test then plays the engine's part itself, setting Time and sending Start, Update and trigger
 * messages.
 */
using UnityEngine;
using Xunit;

public class BikeTests : Scene {
	private readonly GameObject bike;
	private readonly RagDollHelp ragDoll;
	private readonly LevelManager level;

	public BikeTests () {
		bike = new GameObject("bike");
		ragDoll = new GameObject("ragdoll").AddComponent<RagDollHelp>();
		level = new GameObject("LevelManager").AddComponent<LevelManager>();
		level.moto = bike;
		level.ragDoll = ragDoll;
	}

	[Fact]
	public void CrashZoneRagdollsTheRiderOnlyAfterFiveSeconds () {
		GameObject zone = new GameObject("crash zone");
		zone.AddComponent<Crash>();
		Collider wheel = bike.AddComponent<Collider>();
		zone.SendMessage("Start");

		// 4.9 is just short of 5, and 5 is the first time that counts. ragDoll.car becoming the
		// bike is the sign that LevelManager.ragdoll ran, since it sets car to moto.
		Time.time = 4.9f;
		zone.SendMessage("Update");
		zone.SendMessage("OnTriggerEnter", wheel);
		Assert.Null(ragDoll.car);

		Time.time = 5;
		zone.SendMessage("Update");
		zone.SendMessage("OnTriggerEnter", wheel);
		Assert.Same(bike, ragDoll.car);
	}

	[Fact]
	public void JumpZonePosesTheRiderOnItsNextUpdate () {
		GameObject rider = new GameObject("rider");
		rider.AddComponent<Animator>();
		Mecka mecka = rider.AddComponent<Mecka>();
		mecka.ani = rider.AddComponent<Animation>();
		rider.SendMessage("Start");
		GameObject zone = new GameObject("jump zone");
		zone.AddComponent<jump>();
		zone.SendMessage("Update");
		Collider wheel = bike.AddComponent<Collider>();

		// The trigger alone changes no pose; only the rider's following Update does. After the
		// exit, the next Update brings back pose_base.
		zone.SendMessage("OnTriggerEnter", wheel);
		Assert.False(mecka.ani.IsPlaying("pose_jump"));
		rider.SendMessage("Update");
		Assert.True(mecka.ani.IsPlaying("pose_jump"));

		zone.SendMessage("OnTriggerExit", wheel);
		rider.SendMessage("Update");
		Assert.True(mecka.ani.IsPlaying("pose_base"));
	}

	[Fact]
	public void RiderIKFollowsItsTargetsOnlyWithABody () {
		GameObject rider = new GameObject("rider");
		Animator animator = rider.AddComponent<Animator>();
		Mecka mecka = rider.AddComponent<Mecka>();
		mecka.look = Child("look", null, new Vector3(0, 2, 9));
		Transform[] targets = new Transform[4];
		for (int i = 0; i < 4; i++) {
			targets[i] = Child("target" + i, bike.transform, new Vector3(i, 1, 0)).transform;
			targets[i].rotation = new Quaternion(i, 0, 0, 1);
		}
		mecka.leftFootObj = targets[0];
		mecka.rightFootObj = targets[1];
		mecka.leftHandObj = targets[2];
		mecka.rightHandObj = targets[3];
		mecka.leftFootPositionWeight = 0.1f;
		mecka.leftFootRotationWeight = 0.2f;
		mecka.rightFootPositionWeight = 0.3f;
		mecka.rightFootRotationWeight = 0.4f;
		mecka.leftHandPositionWeight = 0.5f;
		mecka.leftHandRotationWeight = 0.6f;
		mecka.rightHandPositionWeight = 0.7f;
		mecka.rightHandRotationWeight = 0.8f;
		rider.SendMessage("Start");

		// With no body set, the IK pass leaves the Animator untouched: there are no look-at
		// weights, and every goal weight is still 0.
		rider.SendMessage("OnAnimatorIK", 0);
		Assert.Null(animator.lookAtWeight);
		Assert.Equal(0, animator.GetIKPositionWeight(AvatarIKGoal.LeftFoot));

		mecka.body = Child("body", bike.transform, new Vector3(0, 1, 0)).transform;
		mecka.body.rotation = new Quaternion(0, 1, 0, 0);
		// The bike moves after the targets and body are placed under it. The expected x of 5 + i
		// therefore shows that the IK pass reads each target's world position at the time it runs.
		bike.transform.position = new Vector3(5, 0, 0);
		rider.SendMessage("OnAnimatorIK", 0);
		Assert.Equal(new Vector3(5, 1, 0), animator.bodyPosition);
		Assert.Equal(new Quaternion(0, 1, 0, 0), animator.bodyRotation);
		// The look target has no parent, so its (0, 2, 9) is already a world position.
		Assert.Equal(new Vector3(0, 2, 9), animator.lookAtPosition);
		Assert.Equal(new[] { 1, 0, 1, 1, 0.5f }, animator.lookAtWeight);
		AvatarIKGoal[] goals = { AvatarIKGoal.LeftFoot, AvatarIKGoal.RightFoot, AvatarIKGoal.LeftHand, AvatarIKGoal.RightHand };
		for (int i = 0; i < 4; i++) {
			Assert.Equal(new Vector3(5 + i, 1, 0), animator.GetIKPosition(goals[i]));
			Assert.Equal(new Quaternion(i, 0, 0, 1), animator.GetIKRotation(goals[i]));
			// Goal i takes the i-th pair of weights set above: 0.1, 0.3, 0.5 and 0.7 for position,
			// and 0.2, 0.4, 0.6 and 0.8 for rotation. Five-digit precision absorbs the float
			// rounding in 0.2 × i.
			Assert.Equal(0.1f + 0.2f * i, animator.GetIKPositionWeight(goals[i]), 5);
			Assert.Equal(0.2f + 0.2f * i, animator.GetIKRotationWeight(goals[i]), 5);
		}
	}

	[Fact]
	public void RagdollPushesRigOneWithTheCarOnly () {
		Rigidbody hips = Child("hips", ragDoll.transform, Vector3.zero).AddComponent<Rigidbody>();
		Rigidbody head = Child("head", hips.transform, Vector3.zero).AddComponent<Rigidbody>();
		bike.AddComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
		ragDoll.rig_one = hips;
		ragDoll.lerp = 2;
		ragDoll.Force = new Vector3(0, 8, 0);
		Time.deltaTime = 0.25f;
		ragDoll.gameObject.SendMessage("Start");
		// Start gathers the Rigidbody of every object under the ragdoll, hips before head.
		Assert.Equal(new[] { hips, head }, ragDoll.rig);

		ragDoll.gameObject.SendMessage("Update");
		Assert.Equal(Vector3.zero, hips.force);

		level.ragdoll();
		ragDoll.gameObject.SendMessage("Update");
		// With the bike moving at (10, 0, 0), lerp 2, deltaTime 0.25 and Force (0, 8, 0), one
		// Update gives rig_one (5, 6, 0). The head is also in rig but gets nothing.
		Assert.Equal(new Vector3(5, 6, 0), hips.force);
		Assert.Equal(Vector3.zero, head.force);
	}

	[Fact]
	public void SwingarmFollowsTheRearWheelsCompression () {
		IRDSWheel rearWheel = Child("rear wheel", bike.transform, Vector3.zero).AddComponent<IRDSWheel>();
		RearSuspension suspension = Child("swingarm", bike.transform, Vector3.zero).AddComponent<RearSuspension>();
		suspension.rearWheel = rearWheel;
		suspension.minAngle = 10;
		suspension.maxAngle = 30;
		suspension.gameObject.SendMessage("Start");

		// With minAngle 10 and maxAngle 30, compression 0 gives 10, 1.25 gives 20 and 2.5 gives
		// 30, while 5 stays at 30. Only the x Euler angle moves.
		foreach (float[] compressionAndAngle in new[] { new[] { 0, 10f }, new[] { 1.25f, 20 }, new[] { 2.5f, 30 }, new[] { 5, 30f } }) {
			rearWheel.compression = compressionAndAngle[0];
			suspension.gameObject.SendMessage("Update");
			Assert.Equal(new Vector3(compressionAndAngle[1], 0, 0), suspension.transform.localEulerAngles);
		}
	}
}
