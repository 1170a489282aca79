/*
 * Drives IRDSSoundController through one car whose input, drivetrain and wheels are set by hand.
 * It steps the car by setting Time.time and sending Update to the car alone, then reads back what
 * the AudioSources hold: volume, pitch, mute, isPlaying and the clips given to PlayOneShot. A
 * looping source counts as playing from Play on, and a non-looping one only until its clip's
 * length has passed, so the clip lengths set in the constructor decide the timing tests.
 * Time.deltaTime stays 0 from Scene, so no change seen here comes from deltaTime alone.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using static IRDSSoundController;

public class SoundControllerTests : Scene {
	private readonly GameObject car;
	private readonly IRDSCarControllInput input;
	private readonly IRDSDrivetrain drivetrain;
	private readonly IRDSSoundController sound;
	private readonly IRDSWheel front;
	private readonly IRDSWheel rear;

	// A car at half revs, half throttle and half its top speed, on the ground, slipping at 10 with
	// its tires at 0.6 of their load, and a blank clip for every sound.
	public SoundControllerTests () {
		car = new GameObject("car");
		car.transform.position = new Vector3(3, 0, 0);
		input = car.AddComponent<IRDSCarControllInput>();
		drivetrain = car.AddComponent<IRDSDrivetrain>();
		sound = car.AddComponent<IRDSSoundController>();
		front = Child("front wheel", car.transform, new Vector3(0, 0, 1)).AddComponent<IRDSWheel>();
		rear = Child("rear wheel", car.transform, new Vector3(0, 0, -1)).AddComponent<IRDSWheel>();
		input.U = new[] { front, rear };
		front.normalForce = rear.normalForce = 1000;
		front.Fx = front.Fy = rear.Fx = rear.Fy = 600;
		input.slipVelo = 10;
		input.aA = 0.5f;
		input.carSpeed = 25;
		input.topSpeed = 50;
		input.onGround = true;
		drivetrain.Cs = 1;
		drivetrain.ca = 4000;
		drivetrain.CR = 8000;
		// Every public AudioClip field gets a 1 s clip named after the field, so no sound is
		// missing. The three lines after it set the lengths that the timing tests rely on.
		foreach (FieldInfo field in typeof(IRDSSoundController).GetFields()) {
			if (field.FieldType == typeof(AudioClip)) {
				field.SetValue(sound, Clip(field.Name, 1));
			}
		}
		sound.Df = Clip("gears", 0.05f);
		sound.Dh = Clip("heavy crash", 2);
		sound.Di = Clip("backfire", 0.5f);
	}

	private static AudioClip Clip (string name, float length) {
		// At 1000 samples a second the length stays exact in seconds: 0.05 s is 50 samples.
		return AudioClip.Create(name, (int)(length * 1000), 1, 1000, false);
	}

	private IRDSAudioClips Extra (params IRDSAudioEvents[] events) {
		IRDSAudioClips clip = new IRDSAudioClips { audio = Clip("extra", 1), events = new List<IRDSAudioEvents>(events) };
		sound.extraAudioClips.Add(clip);
		return clip;
	}

	private void Frame (float time) {
		Time.time = time;
		// Only the car gets Update; its wheels are separate objects and get none.
		car.SendMessage("Update");
	}

	[Fact]
	public void EngineFollowsTheRevsWhilePoweredAndFadesWithout () {
		drivetrain.Cq = 1;
		car.SendMessage("Start");
		AudioSource engine = sound.GetEngineSource();

		Frame(1);
		// With Cq at 1, one frame gives pitch 1.15 and volume 0.7. With Cq at 0, the next frame
		// drops the volume by 0.01, to 0.69, although deltaTime is 0.
		Assert.Equal(1.15f, engine.pitch, 5);
		Assert.Equal(0.7f, engine.volume, 5);
		Assert.True(engine.isPlaying);

		drivetrain.Cq = 0;
		Frame(1.1f);
		Assert.Equal(0.69f, engine.volume, 5);
	}

	[Fact]
	public void StartEngineClipPlaysOnceEachTimeTheEngineStarts () {
		car.SendMessage("Start");
		AudioSource starter = sound.GetStartEngineSource();

		drivetrain.startEngine = true;
		Frame(1);
		// The start clip lasts 1 s, so from Frame(1) it has ended by 2.5 while startEngine is
		// still true. It plays on the change to true, and the false frame at 3 lets it play again
		// at 4.
		Assert.True(starter.isPlaying);
		Frame(2.5f);
		Assert.False(starter.isPlaying);

		drivetrain.startEngine = false;
		Frame(3);
		drivetrain.startEngine = true;
		Frame(4);
		Assert.True(starter.isPlaying);
	}

	[Fact]
	public void GearClipPlaysWithinATenthOfASecondOfAShiftAfterTheFirstSecond () {
		car.SendMessage("Start");
		AudioSource gears = sound.GetGearsSource();

		input.lastShiftTime = 0.5f;
		// 0.55 is 0.05 after the shift but inside the first second, so nothing plays.
		Frame(0.55f);
		Assert.False(gears.isPlaying);

		input.lastShiftTime = 2;
		Frame(2.05f);
		Assert.True(gears.isPlaying);
		// Df lasts 0.05 s, so the clip played at 2.05 has ended by 2.15. By then the shift is 0.15
		// old, past the tenth of a second, so the clip does not start again.
		Frame(2.15f);
		Assert.False(gears.isPlaying);
	}

	[Fact]
	public void TurboFollowsBoostAndBlowOffValveFiresOncePerLiftOff () {
		drivetrain.Cq = 1;
		drivetrain.Cy = 1;
		car.SendMessage("Start");
		Frame(1);
		Assert.Equal(0.75f, sound.GetTurboSource().pitch, 5);
		Assert.Equal(0.8f, sound.GetTurboSource().volume, 5);

		Action<float> liftOff = time => {
			drivetrain.Cy = 0;
			drivetrain.CU = 0.9f;
			drivetrain.cB = 7900;
			Frame(time);
		};
		liftOff(2);
		// CU and cB back at 0 mark the valve as fired. At 3, with Cy not yet back at 1, they keep
		// the 0.9 just set. The valve fires again only after a frame with Cy at 1, as at 4.
		Assert.Equal(0, drivetrain.CU);
		Assert.Equal(0, drivetrain.cB);
		Assert.Equal(0.2f, sound.GetBlowOffValveSource().volume, 5);
		liftOff(3);
		Assert.Equal(0.9f, drivetrain.CU);

		drivetrain.Cy = 1;
		Frame(4);
		liftOff(5);
		Assert.Equal(0, drivetrain.CU);
	}

	[Fact]
	public void BackFirePlaysNoFasterThanItsClip () {
		drivetrain.CV = 1;
		drivetrain.cD = 2;
		car.SendMessage("Start");

		// Di lasts 0.5 s. The call at 1 plays; 1.4 comes only 0.4 later and is skipped; 1.6 comes
		// 0.6 after the last play and plays.
		foreach (float time in new[] { 1, 1.4f, 1.6f }) {
			Time.time = time;
			sound.BackFire();
		}
		Assert.Equal(new[] { sound.Di, sound.Di }, sound.GetBackFireSource().oneShots);
		Assert.Equal(0.3f, sound.GetBackFireSource().volume, 5);
	}

	[Fact]
	public void WindFollowsTheSpeedRatio () {
		car.SendMessage("Start");
		Frame(1);
		// carSpeed 25 of topSpeed 50 gives a wind pitch of 1.15 and a volume of 0.5. At 0.1 the
		// volume is 0.
		Assert.Equal(1.15f, sound.windSource.pitch, 5);
		Assert.Equal(0.5f, sound.windSource.volume, 5);

		input.carSpeed = 0.1f;
		Frame(2);
		Assert.Equal(0, sound.windSource.volume);
	}

	[Fact]
	public void BrakeSoundFollowsBrakeAndSpeedAndFadesWhenReleased () {
		car.SendMessage("Start");
		input.brakeInput = 0.5f;
		Frame(1);
		// Brake 0.5 at speed 25 gives 0.3. At speed 0.2, and again once released, the volume only
		// drops 0.01 a frame, to 0.29 and then 0.28.
		Assert.Equal(0.3f, sound.breakSoundSource.volume, 5);

		input.carSpeed = 0.2f;
		Frame(2);
		Assert.Equal(0.29f, sound.breakSoundSource.volume, 5);

		input.brakeInput = 0;
		Frame(3);
		Assert.Equal(0.28f, sound.breakSoundSource.volume, 5);
	}

	[Fact]
	public void SkidSoundFollowsSlipWhileSkidding () {
		car.SendMessage("Start");
		input.slipVelo = -10;
		sound.isSkid = true;
		Frame(1);
		// With slipVelo at -10, the test still expects pitch 0.8 and volume 0.4, and volume 0 once
		// isSkid is cleared.
		Assert.Equal(0.8f, sound.GetSkidSource().pitch, 5);
		Assert.Equal(0.4f, sound.GetSkidSource().volume, 5);

		sound.isSkid = false;
		Frame(2);
		Assert.Equal(0, sound.GetSkidSource().volume);
	}

	[Fact]
	public void GrassAndGravelSoundOnlyOnTheirSurfaceOnTheGround () {
		car.SendMessage("Start");
		input.grassSound = true;
		Frame(1);
		Assert.Equal(1, sound.grassSource.volume);
		Assert.Equal(0, sound.GetGravelSource().volume);

		input.grassSound = false;
		input.gravelSound = true;
		input.carSpeed = 2;
		Frame(2);
		Assert.Equal(0, sound.grassSource.volume);
		// Gravel at carSpeed 2 gives 0.5 for both volume and pitch. It goes to 0 off the ground
		// even with gravelSound still set.
		Assert.Equal(0.5f, sound.GetGravelSource().volume, 5);
		Assert.Equal(0.5f, sound.GetGravelSource().pitch, 5);

		input.onGround = false;
		Frame(3);
		Assert.Equal(0, sound.GetGravelSource().volume);
	}

	[Fact]
	public void ScratchSoundFollowsScratchVolume () {
		car.SendMessage("Start");
		sound.scratchVolume = 2;
		Frame(1);
		// scratchVolume 2 is clamped to 1 by the frame. The pitch is random, so only its range of
		// 0.8 to 1.1 is checked.
		Assert.Equal(1, sound.scratchVolume);
		Assert.Equal(0.8f, sound.scratchSource.volume, 5);
		Assert.InRange(sound.scratchSource.pitch, 0.8f, 1.1f);
		Assert.True(sound.scratchSource.isPlaying);
	}

	[Fact]
	public void TireBumpPlaysAtEachWheelPassingTwoAtMostOncePerInterval () {
		car.SendMessage("Start");
		AudioSource[] bumps = sound.GetTireBumpSource();
		// Source i sits at wheel U[i]. With the car at (3, 0, 0), that is (3, 0, 1) for the front
		// and (3, 0, -1) for the rear.
		Assert.Equal(front.transform.position, bumps[0].transform.position);
		Assert.Equal(rear.transform.position, bumps[1].transform.position);

		// Only a compresionRatio above 2 sounds. The front's 5 gives volume 0.5 and plays by 1.05
		// and again by 1.2; the rear's 2 never plays.
		front.compresionRatio = 5;
		rear.compresionRatio = 2;
		Frame(1);
		Assert.Equal(0.5f, bumps[0].volume, 5);
		Frame(1.05f);
		Assert.Single(bumps[0].oneShots);
		Frame(1.2f);
		Assert.Equal(2, bumps[0].oneShots.Count);
		Assert.Empty(bumps[1].oneShots);
	}

	[Fact]
	public void TiresForceStaysWithinZeroAndOneAndIsZeroWithAWheelWithoutNormalForce () {
		car.SendMessage("Start");
		front.Fx = front.Fy = rear.Fx = rear.Fy = 3000;
		// Forces of 3000 on a normal force of 1000 clamp to 1, and -600 on 1000 gives 0.6, so the
		// sign is dropped. A wheel with normal force 0 makes the whole value 0, though the front
		// still has -600 on 1000.
		Frame(1);
		Assert.Equal(1, sound.tiresForce);

		front.Fx = front.Fy = rear.Fx = rear.Fy = -600;
		Frame(2);
		Assert.Equal(0.6f, sound.tiresForce, 5);

		rear.normalForce = rear.Fx = rear.Fy = 0;
		Frame(3);
		Assert.Equal(0, sound.tiresForce);
	}

	[Fact]
	public void CrashPlaysTheLightOrHeavyClipOnceTheLongestHasHadTime () {
		car.SendMessage("Start");
		AudioSource crash = sound.GetCrashSource();

		Time.time = 3;
		// Dh, the longest crash clip, lasts 2 s. The call at 4.9 is 1.9 s after the one at 3 and
		// plays nothing; the call at 5.1 is 2.1 s after and plays. Strength 0.9 takes Dg and 1
		// takes Dh, each at that volume.
		sound.Crash(0.9f);
		Assert.Same(sound.Dg, crash.clip);
		Assert.Equal(0.9f, crash.volume, 5);

		Time.time = 4.9f;
		sound.Crash(1);
		Time.time = 5.1f;
		sound.Crash(1);
		Assert.Same(sound.Dh, crash.clip);
		Assert.Equal(1, crash.volume);
		Assert.Equal(new[] { sound.Dg, sound.Dh }, crash.oneShots);
	}

	[Fact]
	public void PoliceSirenSoundsWhileActivated () {
		car.SendMessage("Start");
		input.activatePoliceSiren = true;
		Frame(1);
		Assert.Equal(1, sound.policeSirenSource.volume);

		input.activatePoliceSiren = false;
		Frame(2);
		Assert.Equal(0, sound.policeSirenSource.volume);
	}

	[Fact]
	public void PauseSilencesTheSounds () {
		drivetrain.Cq = drivetrain.Cy = drivetrain.CV = 1;
		drivetrain.cD = 2;
		input.brakeInput = 1;
		input.slipVelo = 20;
		input.lastShiftTime = 3;
		input.grassSound = input.gravelSound = sound.isSkid = input.activatePoliceSiren = drivetrain.startEngine = true;
		front.compresionRatio = 5;
		IRDSAudioClips extra = Extra();
		car.SendMessage("Start");
		sound.scratchVolume = 1;
		Frame(3);
		sound.Crash(1);
		sound.BackFire();
		AudioSource[] sources = { sound.GetEngineSource(), sound.GetCrashSource(), sound.GetSkidSource(), sound.GetTurboSource(), sound.GetGearsSource(),
			sound.GetGravelSource(), sound.GetBackFireSource(), sound.breakSoundSource, sound.grassSource, sound.windSource, sound.scratchSource,
			sound.policeSirenSource, sound.startEngineSource, sound.tireBumpSource[0], extra.source };
		// Everything that can sound is switched on first, so each 0 after the pause comes from
		// timeScale 0.
		Assert.All(sources, source => Assert.NotEqual(0, source.volume));

		Time.timeScale = 0;
		Frame(3.05f);
		Assert.All(sources, source => Assert.Equal(0, source.volume));
	}

	[Fact]
	public void ExtraClipsTakeThePitchOfTheirOption () {
		IRDSAudioClips[] clips = new IRDSAudioClips[6];
		for (int i = 0; i < clips.Length; i++) {
			clips[i] = Extra();
			clips[i].pitchOpt = (IRDSAudioPitchOptions)i;
			clips[i].minPitch = 0.2f * i;
			clips[i].maxPitch = 1 + 0.2f * i;
		}
		clips[0].pitch = 1.2f;
		clips[5].gripSpeedPitch = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 2));
		clips[5].tireForcePitch = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		car.SendMessage("Start");
		Frame(1);

		// Option 0 keeps the clip's own pitch of 1.2. Options 1 to 3 expect minPitch plus maxPitch
		// × 0.5; for i = 1 that is 0.2 + 1.2 × 0.5 = 0.8. Option 4 is random between minPitch and
		// maxPitch. Option 5's (1 + 0.6) / 2 matches the mean of gripSpeedPitch giving 1 and
		// tireForcePitch giving 0.6.
		Assert.Equal(1.2f, clips[0].source.pitch, 5);
		Assert.Equal(0.2f + 1.2f * 0.5f, clips[1].source.pitch, 5);
		Assert.Equal(0.4f + 1.4f * 0.5f, clips[2].source.pitch, 5);
		Assert.Equal(0.6f + 1.6f * 0.5f, clips[3].source.pitch, 5);
		Assert.InRange(clips[4].source.pitch, 0.8f, 1.8f);
		Assert.Equal((1 + 0.6f) / 2, clips[5].source.pitch, 5);
	}

	[Fact]
	public void ExtraClipsTakeTheVolumeOfTheirOptionAndPlay () {
		IRDSAudioVolumeOptions[] options = { IRDSAudioVolumeOptions.None, IRDSAudioVolumeOptions.RpmDependent, IRDSAudioVolumeOptions.SpeedDependent,
			IRDSAudioVolumeOptions.ThrottleDependent, IRDSAudioVolumeOptions.Tire_Grip_n_Force, IRDSAudioVolumeOptions.SpeedDependent };
		IRDSAudioClips[] clips = new IRDSAudioClips[options.Length];
		for (int i = 0; i < clips.Length; i++) {
			clips[i] = Extra();
			clips[i].volOpt = options[i];
			clips[i].loop = true;
			clips[i].minVol = 0.1f * i;
			clips[i].maxVol = 0.4f;
			clips[i].volume = 0.6f;
			clips[i].volumeMultiplier = 0.5f;
		}
		clips[4].gripSpeedVol = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		clips[4].tireForceVol = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		clips[5].volMinSpeed = 30;
		car.SendMessage("Start");
		Frame(1);

		// None keeps 0.6. RpmDependent expects 0.1 + 0.4 × 0.5 = 0.3, ThrottleDependent 0.3 + 0.4
		// × 0.5 = 0.5, SpeedDependent 0.2 + 0.4 × 0.25 = 0.3, and Tire_Grip_n_Force 0.5 × 0.6 ×
		// 0.5 = 0.15. With volMinSpeed 30, above carSpeed 25, SpeedDependent gives 0.
		float[] volumes = { 0.6f, 0.1f + 0.4f * 0.5f, 0.2f + 0.4f * 0.25f, 0.3f + 0.4f * 0.5f, 0.5f * 0.6f * 0.5f, 0 };
		for (int i = 0; i < clips.Length; i++) {
			Assert.Equal(volumes[i], clips[i].source.volume, 5);
			// A clip plays exactly when its volume is not 0.
			Assert.Equal(volumes[i] != 0, clips[i].source.isPlaying);
		}

		sound.masterVolume = 0;
		Frame(2);
		Assert.All(clips, clip => Assert.Equal(0, clip.source.volume));
	}

	[Fact]
	public void EachEventPlaysItsExtraClip () {
		Dictionary<IRDSAudioEvents, Action> raise = new Dictionary<IRDSAudioEvents, Action> {
			{ IRDSAudioEvents.Overtake, () => sound.overtaking = true },
			{ IRDSAudioEvents.OvertakeLeft, () => sound.overtakingLeft = true },
			{ IRDSAudioEvents.OvertakeRight, () => sound.overtakingRight = true },
			{ IRDSAudioEvents.Braking, () => input.brakeInput = 1 },
			{ IRDSAudioEvents.Avoiding, () => sound.avoiding = true },
			{ IRDSAudioEvents.AvoidingLeft, () => sound.avoidingLeft = true },
			{ IRDSAudioEvents.AvoidingRight, () => sound.avoidingRight = true },
			{ IRDSAudioEvents.Backfire, () => sound.BackFire() },
			{ IRDSAudioEvents.Scratch, () => sound.scratchVolume = 1 },
			{ IRDSAudioEvents.TurboBlowoff, () => { drivetrain.CU = 1; drivetrain.cB = 8000; } },
			{ IRDSAudioEvents.StartEngine, () => drivetrain.startEngine = true },
			{ IRDSAudioEvents.Crash, () => sound.Crash(0.5f) },
			{ IRDSAudioEvents.Shifting, () => input.lastShiftTime = Time.time },
			{ IRDSAudioEvents.WinningRace, () => { sound.raceEnded = true; sound.racePosition = 1; } },
			{ IRDSAudioEvents.LossingRace, () => { sound.raceEnded = true; sound.racePosition = 2; } },
			{ IRDSAudioEvents.PlaceOnRace, () => { sound.raceEnded = true; sound.racePosition = 3; } },
			{ IRDSAudioEvents.Nitro, () => input.activateNitro = true },
		};
		Dictionary<IRDSAudioEvents, IRDSAudioClips> clips = new Dictionary<IRDSAudioEvents, IRDSAudioClips>();
		foreach (IRDSAudioEvents e in raise.Keys) {
			clips[e] = Extra(e);
			clips[e].endRacePlaceNumber = 3;
		}
		car.SendMessage("Start");

		foreach (IRDSAudioEvents e in raise.Keys) {
			// Each event waits 3 s after the last, longer than any clip (Dh's 2 s is the longest),
			// so earlier plays and the crash wait are over. Backfire and Crash fire directly;
			// Shifting stamps the time just before a frame 0.05 s later, past the first second.
			Frame(Time.time + 3);
			Assert.Empty(clips[e].source.oneShots);
			raise[e]();
			Frame(Time.time + 0.05f);
			Assert.Single(clips[e].source.oneShots);
			sound.overtaking = sound.overtakingLeft = sound.overtakingRight = sound.raceEnded = input.activateNitro = false;
			sound.avoiding = sound.avoidingLeft = sound.avoidingRight = false;
			input.brakeInput = sound.scratchVolume = 0;
		}
	}

	[Fact]
	public void EventClipsPlayTheirCountPerOccurrenceAndKeepTheirInterval () {
		IRDSAudioClips counted = Extra(IRDSAudioEvents.Avoiding);
		counted.isPerNumberOfPlays = true;
		counted.numberOfPlaysPerEvent = 2;
		IRDSAudioClips spaced = Extra(IRDSAudioEvents.Overtake);
		spaced.isTimeInterval = true;
		spaced.timeInterval = 1;
		car.SendMessage("Start");

		sound.avoiding = sound.overtaking = true;
		// Over frames at 1.5, 2 and 2.6 with both events held, counted stops at its 2 plays.
		// spaced plays at 1.5 and 2.6 but not at 2, which is only 0.5 after. Dropping avoiding for
		// one frame starts a new occurrence, so counted plays again at 3.1.
		foreach (float time in new[] { 1.5f, 2, 2.6f }) {
			Frame(time);
		}
		Assert.Equal(2, counted.source.oneShots.Count);
		Assert.Equal(2, spaced.source.oneShots.Count);

		sound.avoiding = false;
		Frame(3);
		sound.avoiding = true;
		Frame(3.1f);
		Assert.Equal(3, counted.source.oneShots.Count);
	}

	[Fact]
	public void CurrentCarClipsPlayOnlyInAPassWhereTheCarIsCurrent () {
		IRDSAudioClips mine = Extra(IRDSAudioEvents.Avoiding);
		mine.playIfImCurrentCar = true;
		car.SendMessage("Start");
		sound.avoiding = true;

		Frame(1);
		Assert.Empty(mine.source.oneShots);
		sound.currentCar = true;
		Frame(2);
		// Two frames with currentCar set give one play, not one per frame.
		Frame(3);
		Assert.Single(mine.source.oneShots);
	}

	[Fact]
	public void MaterialClipIsMutedUnlessAWheelTouchesThatVeryMaterial () {
		PhysicMaterial asphalt = new PhysicMaterial { name = "asphalt" };
		IRDSAudioClips onAsphalt = Extra(IRDSAudioEvents.Physic_Material);
		onAsphalt.materialName = asphalt;
		car.SendMessage("Start");
		Collider ground = new GameObject("ground").AddComponent<Collider>();
		rear.hit = new WheelHit { collider = ground };

		// A second PhysicMaterial also named asphalt still leaves the clip muted, so the match is
		// by object, not by name. A WheelHit with no collider mutes it again.
		foreach (PhysicMaterial material in new[] { null, new PhysicMaterial { name = "asphalt" } }) {
			ground.sharedMaterial = material;
			Frame(1);
			Assert.True(onAsphalt.source.mute);
		}
		ground.sharedMaterial = asphalt;
		Frame(2);
		Assert.False(onAsphalt.source.mute);

		rear.hit = new WheelHit();
		Frame(3);
		Assert.True(onAsphalt.source.mute);
	}

	[Fact]
	public void ManualClipsFollowTheirButton () {
		IRDSAudioClips horn = Extra(IRDSAudioEvents.None);
		horn.isSwitch = true;
		horn.onOffInput = "Horn";
		horn.buttonEvents = IRDSButtonEvents.GetButtonDown;
		IRDSAudioClips radio = Extra(IRDSAudioEvents.None);
		radio.onOffInput = "Radio";
		IRDSAudioClips gun = Extra(IRDSAudioEvents.None);
		gun.onOffInput = "Fire";
		gun.playOneShot = true;
		foreach (IRDSAudioClips clip in new[] { horn, radio, gun }) {
			clip.onOffManualCtrl = clip.loop = true;
			// Volume 0 does not stop these from counting as playing, since isPlaying here ignores
			// volume.
			clip.volume = 0;
		}
		car.SendMessage("Start");

		// Input.pressed is never cleared here, so Horn reads as pressed on every frame. Radio
		// follows its held button, and Fire, held with playOneShot, gives one shot by 1.1, a
		// second by 1.3 and none after release.
		Input.pressed.Add("Horn");
		Input.held.Add("Radio");
		Input.held.Add("Fire");
		Frame(1);
		Assert.True(horn.source.isPlaying && radio.source.isPlaying);
		Frame(1.1f);
		Assert.True(horn.source.isPlaying);
		Assert.Single(gun.source.oneShots);
		Frame(1.3f);
		Assert.False(horn.source.isPlaying);
		Assert.Equal(2, gun.source.oneShots.Count);

		Input.held.Clear();
		Frame(1.6f);
		Assert.False(radio.source.isPlaying);
		Assert.Equal(2, gun.source.oneShots.Count);
	}

	[Fact]
	public void EngineDependentClipsFollowTheirCurvesAndStopWithTheEngine () {
		IRDSAudioClips rumble = Extra();
		rumble.loop = rumble.engineDependent = rumble.useCurves = true;
		rumble.rpmVol = new AnimationCurve(new Keyframe(0, 0), new Keyframe(8000, 1));
		rumble.throttleVol = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 1));
		rumble.rpmPitch = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(8000, 2));
		drivetrain.Cy = 0.5f;
		car.SendMessage("Start");

		Frame(1);
		// On these two-key straight-line curves, rpmVol at 4000 gives 0.5 and throttleVol at 0.5
		// gives 0.75, and 0.5 × 0.75 = 0.375. rpmPitch at 4000 gives 0.5 + 1.5 × 0.5 = 1.25.
		Assert.Equal(0.375f, rumble.source.volume, 5);
		Assert.Equal(1.25f, rumble.source.pitch, 5);
		Assert.True(rumble.source.isPlaying);

		drivetrain.ca = 0;
		Frame(2);
		Assert.False(rumble.source.isPlaying);
	}
}
