// Does the engine's part for one scene, on the stand-in engine: makes the scene's objects, moves
// the bike, sends the scripts the engine's messages each frame and prints what a player would
// hear and see.
using System;
using UnityEngine;

class Program {
	static GameObject Child (string name, GameObject parent, float x, float y, float z) {
		// The parent is set before the local position, so the offset counts from the parent and
		// the child moves with it. For example, the front wheel stays 0.7 ahead of the bike along
		// z.
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = new Vector3(x, y, z);
		return child;
	}

	static AudioClip Clip (string name, float seconds) {
		// At 44100 samples a second, the sample count gives a clip of the stated length: 1.2 s
		// makes 52920 samples.
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	static void Main () {
		LevelManager level = new GameObject("LevelManager").AddComponent<LevelManager>();

		GameObject bike = new GameObject("bike");
		Rigidbody bikeBody = bike.AddComponent<Rigidbody>();
		Collider bikeCollider = bike.AddComponent<Collider>();
		IRDSCarControllInput input = bike.AddComponent<IRDSCarControllInput>();
		IRDSDrivetrain drivetrain = bike.AddComponent<IRDSDrivetrain>();
		IRDSWheel front = Child("front wheel", bike, 0, 0.3f, 0.7f).AddComponent<IRDSWheel>();
		IRDSWheel rear = Child("rear wheel", bike, 0, 0.3f, -0.7f).AddComponent<IRDSWheel>();
		// Order matters here. SoundControllerTests shows tire bump source i placed at U[i], so the
		// GetTireBumpSource()[1] printed at landing is the rear wheel's.
		input.U = new[] { front, rear };
		input.topSpeed = 40;
		drivetrain.CR = 8000;
		IRDSSoundController sound = bike.AddComponent<IRDSSoundController>();
		sound.Dd = Clip("engine", 2);
		sound.Dg = Clip("light crash", 1);
		sound.Dh = Clip("heavy crash", 1.5f);
		sound.startEngine = Clip("start engine", 1.2f);
		sound.tireBump = Clip("tire bump", 0.3f);
		sound.wind = Clip("wind", 3);
		RearSuspension swingarm = Child("swingarm", bike, 0, 0.4f, -0.3f).AddComponent<RearSuspension>();
		swingarm.rearWheel = rear;
		swingarm.minAngle = -5;
		swingarm.maxAngle = 15;

		GameObject rider = Child("rider", bike, 0, 1, 0);
		rider.AddComponent<Animator>();
		Mecka mecka = rider.AddComponent<Mecka>();
		mecka.ani = rider.AddComponent<Animation>();
		mecka.moto = bikeBody;
		mecka.body = Child("seat", bike, 0, 1, -0.1f).transform;
		mecka.look = Child("road ahead", bike, 0, 1.5f, 10);
		mecka.leftFootObj = Child("left peg", bike, -0.2f, 0.4f, 0).transform;
		mecka.rightFootObj = Child("right peg", bike, 0.2f, 0.4f, 0).transform;
		mecka.leftHandObj = Child("left grip", bike, -0.35f, 1.1f, 0.5f).transform;
		mecka.rightHandObj = Child("right grip", bike, 0.35f, 1.1f, 0.5f).transform;

		GameObject ragdoll = new GameObject("ragdoll");
		RagDollHelp ragDoll = ragdoll.AddComponent<RagDollHelp>();
		ragDoll.rig_one = Child("hips", ragdoll, 0, 1, 0).AddComponent<Rigidbody>();
		Child("head", ragDoll.rig_one.gameObject, 0, 0.7f, 0).AddComponent<Rigidbody>();
		ragDoll.lerp = 6;
		ragDoll.Force = new Vector3(0, 300, 0);
		level.moto = bike;
		level.ragDoll = ragDoll;

		GameObject jumpZone = new GameObject("jump zone");
		jumpZone.AddComponent<jump>();
		GameObject crashZone = new GameObject("crash zone");
		crashZone.AddComponent<Crash>();

		// The list is taken once, after every object is made, so an object made later would get
		// neither Start nor these Updates. Start reaches all of them before the first frame.
		GameObject[] scene = UnityEngine.Object.FindObjectsOfType<GameObject>();
		foreach (GameObject gameObject in scene) {
			gameObject.SendMessage("Start");
		}

		Action<string, string> print = (moment, what) => Console.WriteLine("{0,5:F2} s  {1,-14} {2}", Time.time, moment, what);
		Func<string> engine = () => string.Format("engine volume {0:F2}, pitch {1:F2}", sound.GetEngineSource().volume, sound.GetEngineSource().pitch);
		Func<string> pose = () => "rider pose " + (mecka.ani.IsPlaying("pose_jump") ? "pose_jump" : "pose_base") + ", swingarm angle " + swingarm.transform.localEulerAngles.x;

		// The track: the bike rides along x, over a jump zone from 20 to 30 and into a crash zone at 60.
		Time.deltaTime = 1 / 60f;
		// Frames 0 to 360 at 1/60 s run t from 0 to 6 s. Speed is 0 up to t = 1 and then grows by
		// 6 a second, so x comes to about 3 × (t − 1)². The bike enters the jump zone near 3.58 s,
		// lands near 4.17 s and reaches the crash zone near 5.47 s, at a speed of about 26.8.
		for (int frame = 0; frame <= 6 * 60; frame++) {
			Time.time = frame * Time.deltaTime;
			float speed = Mathf.Max(0, Time.time - 1) * 6;
			float last = bike.transform.position.x;
			float x = last + speed * Time.deltaTime;
			bool inAir = x >= 20 && x < 30;
			// Each of these is true on one frame only: the first frame whose new x is at or past
			// the mark while the last x was short of it.
			bool enters = last < 20 && x >= 20;
			bool landing = last < 30 && x >= 30;
			bool crashes = last < 60 && x >= 60;
			bike.transform.position = new Vector3(x, 0, 0);
			bikeBody.velocity = new Vector3(speed, 0, 0);
			drivetrain.startEngine = Time.time >= 1;
			drivetrain.Cq = drivetrain.startEngine ? 1 : 0;
			// ca is 1000 from t = 1 and rises with speed. At t = 3 the speed is 12, so ca is 1000
			// + 6000 × 12 / 40 = 2800 when "speeding up" prints.
			drivetrain.ca = drivetrain.startEngine ? 1000 + 6000 * speed / input.topSpeed : 0;
			input.carSpeed = speed;
			input.onGround = !inAir;
			// The 3 on the landing frame is above the 2 that SoundControllerTests shows a
			// compresionRatio must pass to sound a tire bump.
			rear.compression = rear.compresionRatio = inAir ? 0 : landing ? 3 : 1;

			// Triggers go out before this frame's Update pass. A script that acts on them in its
			// next Update, as BikeTests shows Mecka does, therefore acts on this same frame, and
			// the print below sees it.
			if (enters) {
				jumpZone.SendMessage("OnTriggerEnter", bikeCollider);
			}
			if (landing) {
				jumpZone.SendMessage("OnTriggerExit", bikeCollider);
			}
			// The crash comes after 5 s, the time before which BikeTests shows the crash zone
			// leaving the ragdoll's car unset, so here the ragdoll takes the bike.
			if (crashes) {
				crashZone.SendMessage("OnTriggerEnter", bikeCollider);
				sound.Crash(speed / 25);
			}
			foreach (GameObject gameObject in scene) {
				gameObject.SendMessage("Update");
			}
			// Sent after the Update pass, as the engine runs the IK pass after Update.
			rider.SendMessage("OnAnimatorIK", 0);

			if (frame == 60) {
				print("engine starts", engine() + ", start clip playing: " + sound.GetStartEngineSource().isPlaying);
			}
			if (frame == 180) {
				print("speeding up", engine() + ", wind volume " + sound.windSource.volume.ToString("F2"));
			}
			if (enters) {
				print("jump", pose());
			}
			if (landing) {
				print("lands", pose() + ", tire bump volume " + sound.GetTireBumpSource()[1].volume.ToString("F2"));
			}
			if (crashes) {
				AudioSource crash = sound.GetCrashSource();
				print("crash", "sound " + crash.clip.name + " at volume " + crash.volume.ToString("F2") + ", ragdoll pushed by " + ragDoll.rig_one.force);
			}
		}
	}
}
