/*
 * Drives a car's sounds each frame from its controller and drivetrain state. Start creates one
 * child GameObject with its own AudioSource for each built-in clip, one per wheel for tire bumps
 * and one per extraAudioClips entry, then notes which entries react to physic materials. Update,
 * while the time scale is nonzero, recomputes speedRatio and calls per-sound methods that set
 * pitch and volume from speed, the drivetrain ratio, slip and input, then runs the configurable
 * extra clips; when paused it zeroes every volume. Event flags such as collision, braking or
 * shifting are set by the built-in sound methods or by outside code, read by
 * ProcessExtraAudioClips, and most are cleared at its end, so they last one frame.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Start fetches this component with GetComponent and Update calls it with no null check, so the
/// requirement keeps that lookup from failing.
/// </summary>
[RequireComponent(typeof(IRDSCarControllInput))]
public class IRDSSoundController : MonoBehaviour {
	
	// Audio Clips
	public AudioClip Dd;
	public AudioClip DE;
	public AudioClip De;
	public AudioClip DF;
	public AudioClip Df;
	public AudioClip DG;
	public AudioClip Dg;
	public AudioClip Dh;
	public AudioClip Di;
	
	public AudioClip startEngine;
	public AudioClip tireBump;
	public AudioClip wind;
	public AudioClip breakSound;
	public AudioClip grass;
	public AudioClip scratch;
	public AudioClip policeSiren;
	
	// Audio Sources
	private AudioSource crashSource;
	private AudioSource engineSource;
	private AudioSource skidSource;
	private AudioSource turboSource;
	private AudioSource blowOffValveSource;
	private AudioSource gearsSource;
	private AudioSource gravelSource;
	private AudioSource backFireSource;	
	
	/// <summary>
	/// Start overwrites these with new child sources, so a source assigned in the inspector is
	/// replaced. tireBumpSource holds one entry per wheel, in carController.U order.
	/// </summary>
	public AudioSource startEngineSource;
	public AudioSource[] tireBumpSource;
	public AudioSource windSource;
	public AudioSource breakSoundSource;
	public AudioSource grassSource;
	public AudioSource scratchSource;
	public AudioSource policeSirenSource;	
	
	// Multipliers
	public float DH = 1.0f;
	public float DI = 1.0f;
	
	// Volume Multipliers
	public float startEngineVolume = 1.0f;
	/// <summary>
	/// Minimum seconds between two bump plays on the same wheel, tracked per wheel in
	/// lastTireBumpTime.
	/// </summary>
	public float timeBetweenBumps = 0.1f;
	public float engineVolumeMultiplier = 1.0f;
	public float skidVolumeMultiplier = 1.0f;
	public float turboVolumeMultiplier = 1.0f;
	public float blowOffValveVolumeMultiplier = 1.0f;
	public float gearsVolumeMultiplier = 1.0f;
	public float gravelVolumeMultiplier = 1.0f;
	public float backFireVolumeMultiplier = 1.0f;
	public float tireBumpVolumeMultiplier = 1.0f;
	public float tireBumpSensitivity =  10.0f;
	public float windPitchRatio = 1.0f;
	public float windVolume = 1.0f;
	public float breakSoundVolume = 1.0f;
	public float grassVolume = 1.0f;
	/// <summary>
	/// Clamp bounds for grass pitch and volume in GrassSoundUpdate; the gravel bounds below play
	/// the same role in gravelSoundUpdate.
	/// </summary>
	public float grassMinPitch = 0.5f;
	public float grassMaxPitch = 1.0f;
	public float grassMinVol = 0.5f;
	public float grassMaxVol = 1.0f;	
	public float gravelMinPitch = 0.5f;
	public float gravelMaxPitch = 1.0f;
	public float gravelMinVol = 0.5f;
	public float gravelMaxVol = 1.0f;
	public float skidMinPitch = 0.8f;
	public float skidMaxPitch = 1.1f;
	/// <summary>
	/// Used as offset plus scaled range, not as bounds: pitch is engineMinPitch + engineMaxPitch *
	/// ratio, so a ratio of 1 gives 0.5 + 1.3 = 1.8.
	/// </summary>
	public float engineMinPitch = 0.5f;
	public float engineMaxPitch = 1.3f;
	public float turboMinPitch = 0.5f;
	public float turboMaxPitch = 0.5f;
	public float turboMinVol = 0.3f;
	public float turboMaxVol = 0.6f;
	public float scratchVolumeMultiplier = 1.0f;
	public float scratchMinPitch = 0.8f;
	public float scratchMaxPitch = 1.1f;
	public float policeSirenVolume = 1.0f;
	public float masterVolume = 1.0f;
	
	/// <summary>
	/// scratchVolume is zeroed in Start and clamped to 0..1 in ScratchUpdate; nothing in this class
	/// raises or lowers it otherwise. speedRatio is recomputed at the start of each unpaused
	/// Update.
	/// </summary>
	public float scratchVolume;
	public float speedRatio;
	
	// Time Control Variables
	private float lastCrashTime;
	/// <summary>
	/// Crash ignores calls within crashClipLength seconds of lastCrashTime; Start replaces the 0.2
	/// default with the longer crash clip when both are assigned.
	/// </summary>
	private float crashClipLength = 0.2f;
	private float backFireClipLength;
	private float lastBackFireTime;
	/// <summary>
	/// Latches after one blow-off play and is released only when drivetrain.Cy is nonzero while the
	/// trigger condition fails.
	/// </summary>
	private bool blowOffValvePlayed;
	
	// Controller and Drivetrain
	private IRDSCarControllInput carController;
	private IRDSDrivetrain drivetrain;



	// Methods
	public AudioSource GetCrashSource () {
		return crashSource;
	}


	
	public AudioSource GetEngineSource () {
		return engineSource;
	}


	
	public AudioSource GetSkidSource () {
		return skidSource;
	}



	public AudioSource GetTurboSource () {
		return turboSource;
	}
	
	
	
	public AudioSource GetBlowOffValveSource () {
		return blowOffValveSource;
	}
	
	
	
	public AudioSource GetGearsSource () {
		return gearsSource;
	}
	
	
	
	public AudioSource GetGravelSource () {
		return gravelSource;
	}
	
	
	
	public AudioSource GetBackFireSource () {
		return backFireSource;	
	}
	
	
	
	public AudioSource GetStartEngineSource () {
		return startEngineSource;
	}
	
	
	
	public AudioSource[] GetTireBumpSource () {
		return tireBumpSource;
	}
	
	
	
	// Create a source and return it
	private AudioSource CreateAudioSource (AudioClip clip, bool loop, float volume, bool play, bool playOnAwake, bool noAudioClip, string nameAudio) {
		// Places the source at the car's local origin with no rotation.
		return CreateAudioSource(clip, loop, volume, play, playOnAwake, noAudioClip, nameAudio, Vector3.zero, Quaternion.identity);
	}
	
	
	
	private AudioSource CreateAudioSource (AudioClip clip, bool loop, float volume, bool play, bool playOnAwake, bool noAudioClip, string nameAudio, Vector3 pos, Quaternion rot) {
		// The child is parented to this transform so it moves with the car; pos and rot are local
		// to it.
		GameObject sourceObject = new GameObject("audio" + nameAudio);
		sourceObject.transform.parent = transform;
		sourceObject.transform.localPosition = pos;
		sourceObject.transform.localRotation = rot;
		// The legacy audio shortcut used below returns the AudioSource added here.
		sourceObject.AddComponent(typeof(AudioSource));
		
		// With noAudioClip true the clip is left unset.
		if (!noAudioClip) {
			sourceObject.audio.clip = clip;
		}
		
		sourceObject.audio.loop = loop;
		// Every call in this class passes volume 0, so nothing is heard until an update method
		// raises the volume.
		sourceObject.audio.volume = volume;
		
		// A looping source started here keeps running at zero volume, so later volume changes are
		// heard without another Play; Stop keeps one-shot sources idle.
		if (play) {
			sourceObject.audio.Play();
		}
		else {
			sourceObject.audio.Stop();
		}
		
		if (playOnAwake) {
			sourceObject.audio.playOnAwake = true;
		}
		else {
			sourceObject.audio.playOnAwake = false;
		}
		
		return sourceObject.audio;
	}



	/// <summary>
	/// Picks how ProcessExtraAudioClips sets an extra clip's volume.
	/// </summary>
	public enum IRDSAudioVolumeOptions {None, 
		RpmDependent,
		SpeedDependent,
		ThrottleDependent,
		Tire_Grip_n_Force 
	};
	
	
	
	/// <summary>
	/// Each value is checked in ProcessExtraAudioClips against one flag or condition; None means
	/// the clip is driven by a button when onOffManualCtrl is set.
	/// </summary>
	public enum IRDSAudioEvents {
		None,
		Overtake,
		OvertakeLeft,
		OvertakeRight,
		Braking,
		Avoiding,
		AvoidingLeft, 
		AvoidingRight,
		Backfire,
		Scratch,
		TurboBlowoff,
		StartEngine,
		Physic_Material,
		Crash,
		Shifting,
		WinningRace,
		LossingRace,
		PlaceOnRace,
		Nitro 
	};



	/// <summary>
	/// Picks how ProcessExtraAudioClips sets an extra clip's pitch.
	/// </summary>
	public enum IRDSAudioPitchOptions {
		None,
		RpmDependent,
		SpeedDependent,
		ThrottleDependent,
		Randomized,
		Tire_Grip_n_Force
	};
	
	
	
	/// <summary>
	/// Picks the Input query used for manual button control.
	/// </summary>
	public enum IRDSButtonEvents {
		GetButtonUp, 
		GetButton,
		GetButtonDown
	};
	
	
	
	// Class holding all relevant vars for a IRDS audio clip
	[System.Serializable]
	public class IRDSAudioClips
	{
		/// <summary>
		/// Assigned to source in Start and also passed to PlayOneShot for event and rate-limited
		/// plays.
		/// </summary>
		public AudioClip audio;
		public AudioSource source;
		/// <summary>
		/// volume is read only by the None volume option; volumeMultiplier only by
		/// Tire_Grip_n_Force.
		/// </summary>
		public float volume = 1.0f;	
		public float volumeMultiplier = 1.0f;
		public float pitch = 1.0f;
		/// <summary>
		/// For the Rpm, Speed and Throttle pitch options pitch is minPitch + maxPitch * factor; for
		/// Randomized they bound the random range.
		/// </summary>
		public float minPitch = 1.0f;
		public float maxPitch = 1.0f;
		public float minVol = 1.0f;
		public float maxVol = 1.0f;
		/// <summary>
		/// Read only by the SpeedDependent volume option: below volMinSpeed the volume is 0, and
		/// volMaxSpeed divides the speed.
		/// </summary>
		public float volMinSpeed;
		public float volMaxSpeed = 100.0f;
		public float pitchMinSpeed;
		public float pitchMaxSpeed = 100.0f;
		public bool loop;
		public bool play;
		public bool playOnAwake;
		/// <summary>
		/// Enables button control for entries whose event list holds None.
		/// </summary>
		public bool onOffManualCtrl;
		public string audioName = "audioClip";
		/// <summary>
		/// Counts plays for isPerNumberOfPlays; ProcessExtraAudioClips resets it to 0 on any frame
		/// its event condition is false.
		/// </summary>
		public int numberOfTimesPlayed;
		/// <summary>
		/// Compared with racePosition for the PlaceOnRace event once raceEnded is set.
		/// </summary>
		public int endRacePlaceNumber;
		public float lastTimePlayed;
		/// <summary>
		/// isTimeInterval spaces one-shot event plays by timeInterval seconds, measured from
		/// lastTimePlayed.
		/// </summary>
		public bool isTimeInterval;
		public bool isPerNumberOfPlays;
		public float timeInterval;
		/// <summary>
		/// Button name passed to Input.GetButton, GetButtonDown or GetButtonUp.
		/// </summary>
		public string onOffInput = "";
		/// <summary>
		/// When true each press toggles the source between play and stop, debounced to 0.2 s.
		/// </summary>
		public bool isSwitch;
		public int numberOfPlaysPerEvent = 1;	
		/// <summary>
		/// Read without a null check in Start and every frame, so it must hold a list, even if
		/// empty.
		/// </summary>
		public List<IRDSAudioEvents> events;
		/// <summary>
		/// Compared by reference with the sharedMaterial of the collider a wheel touches.
		/// </summary>
		public PhysicMaterial materialName;
		/// <summary>
		/// Set true by UpdateTireBumpSound and cleared by ProcessExtraAudioClips; Update calls them
		/// in that order, so contact in a frame unmutes the clip that same frame.
		/// </summary>
		public bool isTouchingMaterial;
		public IRDSAudioPitchOptions pitchOpt;
		public IRDSAudioVolumeOptions volOpt;
		/// <summary>
		/// For non-switch button control, playOneShot fires the clip at most once per rate seconds
		/// while the button query is true.
		/// </summary>
		public bool playOneShot;	
		public float rate = 0.2f;
		/// <summary>
		/// When set, event plays happen only on frames where currentCar is true; currentCar is
		/// cleared after each pass, so it must be set again every frame.
		/// </summary>
		public bool playIfImCurrentCar;
		public float lastimeButtonPress;
		public IRDSButtonEvents buttonEvents = IRDSButtonEvents.GetButton;
		/// <summary>
		/// With both set, the curve step at the end of ProcessExtraAudioClips scales volume by
		/// rpmVol and throttleVol and replaces pitch with rpmPitch.
		/// </summary>
		public bool engineDependent;
		public bool useCurves;
		public AnimationCurve rpmPitch;
		public AnimationCurve rpmVol;
		public AnimationCurve throttleVol;
		/// <summary>
		/// Evaluated by the Tire_Grip_n_Force options: the grip curves take abs slip velocity / 20,
		/// the force curves take tiresForce.
		/// </summary>
		public AnimationCurve gripSpeedVol;
		public AnimationCurve gripSpeedPitch;
		public AnimationCurve tireForceVol;
		public AnimationCurve tireForcePitch;
	}
	
	
	
	/// <summary>
	/// Read in Start and every frame with no null check.
	/// </summary>
	[SerializeField] public List<IRDSAudioClips> extraAudioClips;
	
	
	
	void Start () {
		/// Finding and pushing the indexes of clips that contain material events.
		int i = 0;
		foreach (IRDSAudioClips clip in extraAudioClips) {
			if (clip.events.Contains(IRDSAudioEvents.Physic_Material)) {
				// audioWithMaterialsIndex is appended to, not created, so it must already exist.
				audioWithMaterialsIndex.Add(i);
			}
			i++;
		}
		
		// Initial volume zero
		scratchVolume  = 0.0f;
		
		/// Creating Audio Sources
		engineSource = CreateAudioSource (Dd, true, 0, true, true, false, "Engine");
		windSource = CreateAudioSource (wind, true, 0, true, true, false, "Wind");
		breakSoundSource = CreateAudioSource (breakSound, true, 0, true, true, false, "BreakSound");
		grassSource = CreateAudioSource (grass, true, 0, true, true, false, "Grass Sound");
		scratchSource = CreateAudioSource (scratch, true, 0, true, true, false, "ScratchSound");
		skidSource = CreateAudioSource (DE, true, 0, true, true, false, "Skid");
		gravelSource = CreateAudioSource (DG, true, 0, true, true, false, "Gravel");
		// These non-looping sources are started later by PlayOneShot or Play.
		backFireSource = CreateAudioSource (Di, false, 0, false, false, false, "BackFire");
		crashSource = CreateAudioSource (Dg, false, 0, false, false, false, "Crash");
		startEngineSource = CreateAudioSource (startEngine, false, 0, false, false, false, "Start Engine");
		policeSirenSource = CreateAudioSource (policeSiren, true, 0, true, true, false, "Police Siren");

		// Calculate the max time of the crash clips to avoid repetitive sound
		if (Dg && Dh) {
			crashClipLength = Mathf.Max(Dg.length, Dh.length);
		}
			
		// Get the backfire clip length
		if (Di) {
			backFireClipLength = Di.length;
		}
		
		/// Getting Gears Source
		gearsSource = CreateAudioSource (Df, false, 0, false, false, false, "gears");

		/// Getting and Controller and Drivetrain
		carController = GetComponent<IRDSCarControllInput>();
		// May be null; Update and the other methods check drivetrain before most drivetrain-based
		// sounds.
		drivetrain = GetComponent<IRDSDrivetrain>();
		
		// Must follow the controller lookup because it reads carController.U.
		CreateTireBumpSound();

		/// Creating turbo sounds
		if (drivetrain && drivetrain.Cs != 0) { 
			turboSource = CreateAudioSource (De, true, 0, true, true, false, "Turbo");
			blowOffValveSource = CreateAudioSource (DF, false, 0, false, false, false, "BlowoffValve");
		}
		
		/// Creating extra sounds
		if (extraAudioClips.Count != 0) {	
			foreach (IRDSAudioClips clip in extraAudioClips) {
				// Each entry gets its own source at zero volume; clip.play decides whether it
				// starts running now.
				clip.source = CreateAudioSource(clip.audio, clip.loop, 0, clip.play, clip.playOnAwake, false, clip.audioName);	
			}
		}
	}
	
	
	
	void Update () {	
		// A zero time scale is treated as pause.
		if (Time.timeScale != 0) {
			// Example: speed 30 and top speed 60 give 0.5; speeds of 0.1 or less, including
			// reverse, give 0.
			speedRatio = (carController.GetCarSpeed() > 0.1f) ? carController.GetCarSpeed() / carController.GetTopSpeed() : 0;
		
			// Engine Sound
			if (drivetrain && Dd) {
				engineSoundUpdate();
			}
			
			// Skid Sound
			if (DE) {
				skidSoundUpdate();
			}
			
			// Gravel Sound
			if (DG) {
				gravelSoundUpdate();
			}

			// grass
			if (grass) {
				GrassSoundUpdate();
			}

			// GearShiftingeffect
			if (Df) {
				GearShiftUpdate();
			}

			// Scratch sound
			if (scratch) {
				ScratchUpdate();
			}


			// Sounds require a drivetrain
			if (drivetrain && drivetrain.Cs != 0) {	
				// Turbo Sound
				if (De != null && turboSource != null) {
					turboSoundUpdate();
				}
				
				// Blow Off Valve Sound
				if (DF != null && blowOffValveSource != null) {
					blowOffValveSoundUpdate();
				}
			}

			// play starting engine sound
			if (drivetrain && drivetrain.startEngine && !startedEngine) {
				if (startEngine) {
					StartEngineSound();
				}
				startedEngine = true;
			}
			else if (drivetrain && !drivetrain.startEngine) {
				startedEngine = false;
			}


			// tire bump sound
			UpdateTireBumpSound();


			// wind sound
			if (wind) {
				WindSoundUpdate();
			}
			
			
			// breakSound
			if (breakSound) {
				BreakSoundUpdate();
			}
			
			
			// police siren sound
			if (policeSiren) {
				PoliceSirenSoundUpdate();
			}
		
			// extra sounds update
			if (extraAudioClips.Count != 0) {
				ProcessExtraAudioClips();
			}
		}
		else { // if game is paused, stop all sound effects
			silence();
		}
	}

	// Turn volume off for all sounds
	void silence () {
		// Only volumes change; looping sources keep running, and the update methods set volumes
		// again once the time scale is nonzero.
		engineSource.volume = 0;
		crashSource.volume = 0;
		engineSource.volume = 0;	
		skidSource.volume = 0;
		if (turboSource) {
			turboSource.volume = 0;
		}
		if (blowOffValveSource) {
			blowOffValveSource.volume = 0;	
		}
		gearsSource.volume = 0;
		gravelSource.volume = 0;
		backFireSource.volume = 0;
		breakSoundSource.volume = 0;
		grassSource.volume = 0;
		windSource.volume = 0;
		scratchSource.volume = 0;
		policeSirenSource.volume = 0;
		startEngineSource.volume = 0;
		foreach (AudioSource bumpSource in tireBumpSource) {
			bumpSource.volume = 0;
		}
		foreach (IRDSAudioClips clip in extraAudioClips) {
			clip.source.volume = 0;
		}
	}


	public float tiresForce;
	
	void CreateTireBumpSound() {
		// create a sound object for each wheel
		tireBumpSource = new AudioSource[carController.U.Length];
		lastTireBumpTime = new float[carController.U.Length];
		int uCount = 0;
		foreach (IRDSWheel uWheel in carController.U) {
			// The wheel's world position converted into car-local space, so each bump sounds from
			// its own wheel.
			tireBumpSource[uCount] = CreateAudioSource(tireBump, false, 0.0f, false, false, false, "TireBump1", 
			                                           transform.InverseTransformPoint(uWheel.transform.position), Quaternion.identity);
			uCount++;
		}
	}



	public bool isSkid;

	void UpdateTireBumpSound() {
		int iter = 0;
		tiresForce = 0;
		foreach (IRDSWheel uWheel in carController.U) {

			// Adds each wheel's (Fx + Fy) / 2 over its normal force: Fx 200, Fy 400 and normal
			// 1000 add 0.3. A zero normal force gives an infinite or NaN term.
			tiresForce += ((uWheel.Fx + uWheel.Fy) / 2) / uWheel.GetNormalForce();

			// Triggers when the absolute compression ratio exceeds 2 and this wheel's cooldown has
			// passed; a ratio of 5 gives volume 0.5 before multipliers.
			if (tireBump && Mathf.Abs(uWheel.compresionRatio) > 2 && Time.time - lastTireBumpTime[iter] > timeBetweenBumps) {

				lastTireBumpTime[iter] = Time.time;
				tireBumpSource[iter].volume = masterVolume * Mathf.Clamp01(uWheel.compresionRatio / 10.0f) * tireBumpVolumeMultiplier;
				tireBumpSource[iter].PlayOneShot(tireBump);
			}

			// Material detection runs only while extra clips exist and some listen for physic
			// materials; it only sets flags true, and ProcessExtraAudioClips clears them.
			if (extraAudioClips.Count != 0) {
				if (uWheel.GetHit().collider != null) {
					if (audioWithMaterialsIndex.Count != 0) {
						WheelHit uHit = uWheel.GetHit();
						if (uHit.collider.sharedMaterial != null) {
							for (int i = 0; i < audioWithMaterialsIndex.Count; i++) {
								if (extraAudioClips[audioWithMaterialsIndex[i]].materialName == uWheel.GetHit().collider.sharedMaterial) {
									extraAudioClips[audioWithMaterialsIndex[i]].isTouchingMaterial = true;
								}
							}
						}
					}
				}
			}

			iter++;
		}
		// Averages over the wheels; with no wheels 0 / 0 is NaN and the check below turns it into
		// 0.
		tiresForce /= (carController.U.Length);
		 
		if (float.IsNaN(tiresForce)) {
			tiresForce = 0;
		}
		else {
			// Keeps the magnitude in 0..1, so an infinite term from a zero normal force becomes 1.
			tiresForce = Mathf.Clamp01(Mathf.Abs(tiresForce));	
		}

	}

	
	void engineSoundUpdate () {
	
		// Engine sound volume and pitch
		engineSource.pitch = engineMinPitch + engineMaxPitch * drivetrain.ca / drivetrain.CR;
		
		if (drivetrain.Cq != 0) {
			// Volume runs from 0.4 to 1.0 of the scaled master: a ratio of 0.5 gives 0.7.
			engineSource.volume = masterVolume * (0.4f + 0.6f * drivetrain.ca / drivetrain.CR) * engineVolumeMultiplier;
		}
		// turn off sound when engine is off
		else {
			// Fades by 0.01 per frame, so the fade time depends on frame rate: about 100 frames
			// from full volume.
			engineSource.volume -= 0.01f;
		}
		
			
		// Restarts the loop if something stopped it while it should be audible.
		if (engineSource.volume > 0 && !engineSource.isPlaying) {
			engineSource.Play();
		}
	}
	
	
	
	void PoliceSirenSoundUpdate () {
		if (carController.activatePoliceSiren == true) {
			// The siren loops from Start; only its volume is switched here.
			policeSirenSource.volume = masterVolume * policeSirenVolume;
		}
		else {
			policeSirenSource.volume = 0;
		}
	}
	
	
	
	/// WIND NOISE!!!!!!!!
	void WindSoundUpdate () {
		
		// calculate volume and pitch for wind source
		windSource.pitch = 0.5f + 1.3f * speedRatio * windPitchRatio;
		windSource.volume = speedRatio * windVolume * masterVolume;
		
		if (windSource.volume > 0 && !windSource.isPlaying) {
			windSource.Play();
		}
	}
	


	/// SCRATCH SOUND
	void ScratchUpdate () {
		// Scratch sound volume and pitch
		scratchSource.pitch = Random.Range(scratchMinPitch, scratchMaxPitch);
		scratchVolume = Mathf.Clamp01(scratchVolume);
		// Example: scratchVolume 1, speedRatio 0.5 and multipliers 1 give 0.8; at standstill the
		// floor factor is 0.3.
		scratchSource.volume = masterVolume * scratchVolume * scratchVolumeMultiplier * (0.3f + speedRatio);
		
		if (scratchSource.volume > 0) {
			// Marks this frame for Scratch event clips; ProcessExtraAudioClips clears it.
			scratching = true;
			
			if (!scratchSource.isPlaying) {
				scratchSource.Play();
			}
		}
	}
	
	
	
	void BreakSoundUpdate () {
		// brake source volume
		if (carController.GetBrakeInput() > 0) {
			// Set on any brake input, even when the car is slower than 0.2.
			braking = true;
			if (carController.GetCarSpeed() > 0.2f) {
				// Example: speedRatio 0.5 and full brake input give 0.2 + 0.4 = 0.6 before
				// multipliers.
				breakSoundSource.volume = masterVolume * (0.2f + 0.8f * speedRatio) * breakSoundVolume * carController.GetBrakeInput();
			}
			else {
				breakSoundSource.volume -= 0.01f;
			}
		}
		else {
			breakSoundSource.volume -= 0.01f;
		}
		
		
		
		if (breakSoundSource.volume > 0 && !breakSoundSource.isPlaying) {
			breakSoundSource.Play();
		}
	}
	


	void GrassSoundUpdate () {
		
		if (carController.GetOnGround() == true) {
			if (carController.grassSound == true) {
				// Pitch follows speed / 20 within the bounds: speed 15 gives 0.75.
				grassSource.pitch = Mathf.Clamp(Mathf.Abs(carController.GetCarSpeed()/ 20.0f), grassMinPitch, grassMaxPitch);
				// The lower bound applies only above speed 0.1, so a slow-moving car gets at least
				// grassMinVol: speedRatio 0.02 gives 0.2, raised to 0.5.
				grassSource.volume = masterVolume * Mathf.Clamp(Mathf.Abs(speedRatio) * 10.0f * grassVolume, carController.GetCarSpeed() > 0.1f ? grassMinVol : 0.0f, grassMaxVol);
			}
			else {
				grassSource.volume = 0;
			}
		}
		else {
			grassSource.volume = 0;
		}
		
		if (grassSource.volume > 0 && !grassSource.isPlaying) {
			grassSource.Play();
		}
	}
	


	void gravelSoundUpdate () {
		
		if (carController.GetOnGround() == true) {
			if (carController.gravelSound == true) {
				gravelSource.pitch = Mathf.Clamp(Mathf.Abs(carController.GetCarSpeed()/ 20.0f), gravelMinPitch, gravelMaxPitch);
				// Same shaping as grass: speedRatio 0.05 with multiplier 1 gives 0.5, inside the
				// 0.5..1 bounds.
				gravelSource.volume = masterVolume * Mathf.Clamp(Mathf.Abs(speedRatio) * 10.0f * gravelVolumeMultiplier, carController.GetCarSpeed() > 0.1f ? gravelMinVol : 0.0f, gravelMaxVol);
			}
			else {
				gravelSource.volume = 0;
			}
		}
		else {
			gravelSource.volume = 0;
		}
		
		if (gravelSource.volume > 0 && !gravelSource.isPlaying) {
			gravelSource.Play();
		}
	}
	
	
	
	void skidSoundUpdate () {

		// isSkid is public and is not set in this class.
		if (isSkid) {
			skidSource.pitch = Mathf.Clamp(Mathf.Abs(carController.GetSlipVelo())/ 20.0f, skidMinPitch, skidMaxPitch);
			// Silent until abs slip velocity passes about 4.3; slip 10 gives 0.4 and slip 20 or
			// more gives full volume.
			skidSource.volume = masterVolume * Mathf.Clamp01((Mathf.Abs(carController.GetSlipVelo()) * 0.07f - 0.3f)) * skidVolumeMultiplier;
		}
		else {
			skidSource.volume = 0;
		}
		
		if (skidSource.volume > 0 && !skidSource.isPlaying) {
			skidSource.Play();
		}
	}	
	
	
	
	void turboSoundUpdate () {
		
		// turbo pitch and volume
		turboSource.pitch = turboMinPitch + turboMaxPitch * drivetrain.ca / drivetrain.CR;
		
		if (drivetrain.Cy > 0 && drivetrain.Cq != 0) {
			// Example: drivetrain.Cy 0.5 with default bounds gives 0.3 + 0.3 = 0.6 before the
			// reduction below.
			turboSource.volume = masterVolume * (turboMinVol + turboMaxVol * drivetrain.Cy) * turboVolumeMultiplier;
		}
		else {
			turboSource.volume -= 0.01f;
		}
		
		// Taken off every frame, so the audible level is 0.1 lower and the fade branch drops 0.11
		// per frame in total.
		turboSource.volume = Mathf.Clamp01(turboSource.volume - 0.1f);
		
		if (turboSource.volume > 0 && !turboSource.isPlaying) {
			turboSource.Play();
		}
	}
	
	

	void blowOffValveSoundUpdate () {
		// Fires only when every drivetrain comparison holds and the latch is open; nothing happens
		// while the source is still playing.
		if (drivetrain.CU > drivetrain.Cs / 2 && drivetrain.cB > drivetrain.ca && drivetrain.cB > drivetrain.CR / 1.05 && drivetrain.Cy < 0.8f && !blowOffValvePlayed) {
			
			if (!blowOffValveSource.isPlaying) {
				// Volume grows with drivetrain.CU / drivetrain.Cs above 0.7: a ratio of 0.9 gives
				// 0.2 before multipliers.
				blowOffValveSource.volume = masterVolume * (Mathf.Clamp01((drivetrain.CU / drivetrain.Cs) - 0.7f)) * blowOffValveVolumeMultiplier;
				blowOffValveSource.Play();
				blowOffValvePlayed = true;		
				turboBlowingOff = true;
				// These writes change drivetrain state so the trigger condition stops holding
				// after one play.
				drivetrain.CU = 0;
				drivetrain.cB = 0;
			}
		}
		else if (drivetrain.Cy != 0) {
			blowOffValvePlayed = false;
		}	
	}
	


	void GearShiftUpdate () {
		// Every frame within 0.1 s of the last shift calls Play again; the first second of play
		// time never triggers.
		if (Time.time - carController.GetLastShiftTime() < 0.1f && Time.time > 1.0f)
		{
			gearsSource.volume = masterVolume * gearsVolumeMultiplier;
			gearsSource.Play ();
			shifting = true;
		}
	}
	
	
	
	public void Crash (float volumeFactor) {
		// Calls within crashClipLength seconds of the previous accepted crash are ignored.
		if (!((Time.time - crashClipLength) > lastCrashTime))
			return;
		
		collision = true;
		
		// Example: volumeFactor 1 picks Dh at (0.5 + 0.5) * DI; 0.4 picks Dg at 0.4 * DH, both
		// clamped to 0..1.
		if (volumeFactor > 0.9f) {
			crashSource.clip = Dh;
			crashSource.volume = masterVolume * Mathf.Clamp01((0.5f + volumeFactor * 0.5f) * DI);
			crashSource.PlayOneShot(Dh);
		}
		else {
			crashSource.clip = Dg;
			crashSource.volume = masterVolume * Mathf.Clamp01(volumeFactor * DH);
			crashSource.PlayOneShot(Dg);
		}
		
		// Only accepted crashes update the timestamp, so ignored calls do not extend the wait.
		lastCrashTime = Time.time;
	}
	
	
	
	public void BackFire () {
		// Spaced by the backfire clip length so overlapping calls are dropped.
		if (drivetrain && Time.time - backFireClipLength > lastBackFireTime) {
			
			backfire = true;
			
			// Example: drivetrain ratios of 0.8 and 0.5 give 0.4 + 0.05 = 0.45 before multipliers.
			backFireSource.volume = masterVolume * (0.5f * drivetrain.ca / drivetrain.CR + 0.1f * drivetrain.CV / drivetrain.cD) * backFireVolumeMultiplier;
			backFireSource.PlayOneShot(Di);
			
			lastBackFireTime = Time.time;
		}
	}
	
	
	
	public void StartEngineSound () {
		startEngineSource.volume = masterVolume * startEngineVolume;
		startEngineSource.Play();
		// Marks this frame for StartEngine event clips.
		startingEngine = true;
	}
	
	
	
	void ProcessExtraAudioClips () {
		// Each entry gets, in order: pitch, volume, event handling, then the optional curve step,
		// so later steps override earlier ones.
		for (int i = 0; i < extraAudioClips.Count; i++) {

			// pitch ctrl options 
			switch(extraAudioClips[i].pitchOpt) {
				case IRDSAudioPitchOptions.None:
					extraAudioClips[i].source.pitch = extraAudioClips[i].pitch;
					break;
				case IRDSAudioPitchOptions.RpmDependent:
					// Without a drivetrain the pitch from the previous frame stays.
					if (drivetrain) {
						extraAudioClips[i].source.pitch = extraAudioClips[i].minPitch + extraAudioClips[i].maxPitch * drivetrain.ca / drivetrain.CR;
					}
					break;
				case IRDSAudioPitchOptions.SpeedDependent:
					extraAudioClips[i].source.pitch = extraAudioClips[i].minPitch + (extraAudioClips[i].maxPitch * carController.GetCarSpeed() / carController.GetTopSpeed());
					break;
				case IRDSAudioPitchOptions.ThrottleDependent:
					extraAudioClips[i].source.pitch = extraAudioClips[i].minPitch + (extraAudioClips[i].maxPitch * carController.aA);
					break;
				case IRDSAudioPitchOptions.Randomized:
					extraAudioClips[i].source.pitch = Random.Range(extraAudioClips[i].minPitch, extraAudioClips[i].maxPitch);
					break;
				case IRDSAudioPitchOptions.Tire_Grip_n_Force:
					// The pitch is the mean of the two curves, e.g. 1.0 and 1.4 give 1.2.
					extraAudioClips[i].source.pitch = extraAudioClips[i].gripSpeedPitch.Evaluate(Mathf.Abs(carController.GetSlipVelo()) / 20.0f);
					extraAudioClips[i].source.pitch += extraAudioClips[i].tireForcePitch.Evaluate(tiresForce);
					extraAudioClips[i].source.pitch /= 2;
					break;
			}
			
			// volume control options
			switch(extraAudioClips[i].volOpt) {
				case IRDSAudioVolumeOptions.None:
					extraAudioClips[i].source.volume = masterVolume * extraAudioClips[i].volume;
								
					// Volume options start a stopped source whenever the computed volume is
					// nonzero.
					if (!extraAudioClips[i].source.isPlaying && extraAudioClips[i].source.volume != 0)  {
						extraAudioClips[i].source.Play();
					}
				break;
				case IRDSAudioVolumeOptions.RpmDependent:
					if (drivetrain) {
						extraAudioClips[i].source.volume = masterVolume * (extraAudioClips[i].minVol + extraAudioClips[i].maxVol * drivetrain.ca / drivetrain.CR);
								
						if (!extraAudioClips[i].source.isPlaying && extraAudioClips[i].source.volume != 0) {
							extraAudioClips[i].source.Play();
						}
					}
				break;
				case IRDSAudioVolumeOptions.SpeedDependent:
					if (carController.GetCarSpeed() > extraAudioClips[i].volMinSpeed) {
						// Example: minVol 0.2, maxVol 0.8, volMaxSpeed 100 and speed 50 give 0.6
						// times masterVolume.
						extraAudioClips[i].source.volume = masterVolume * (extraAudioClips[i].minVol + (extraAudioClips[i].maxVol * carController.GetCarSpeed() / extraAudioClips[i].volMaxSpeed));
					}
					else {
						extraAudioClips[i].source.volume = 0;
					}
					
					if (!extraAudioClips[i].source.isPlaying && extraAudioClips[i].source.volume != 0) {
						extraAudioClips[i].source.Play();
					}
				break;
				case IRDSAudioVolumeOptions.ThrottleDependent:
					extraAudioClips[i].source.volume = masterVolume * (extraAudioClips[i].minVol + (extraAudioClips[i].maxVol * carController.aA));
								
					if (!extraAudioClips[i].source.isPlaying && extraAudioClips[i].source.volume != 0) {
						extraAudioClips[i].source.Play();
					}
				break;
				case IRDSAudioVolumeOptions.Tire_Grip_n_Force:
					// The volume is the product of both curves and volumeMultiplier, so either
					// curve at 0 silences it.
					extraAudioClips[i].source.volume = masterVolume * extraAudioClips[i].gripSpeedVol.Evaluate(Mathf.Abs(carController.GetSlipVelo()) / 20.0f);
					extraAudioClips[i].source.volume *= extraAudioClips[i].tireForceVol.Evaluate(tiresForce) *
													   extraAudioClips[i].volumeMultiplier;
												   
					if (!extraAudioClips[i].source.isPlaying && extraAudioClips[i].source.volume != 0) {
						extraAudioClips[i].source.Play();
					}
				break;
			}

			// Extra sounds by event
			for (int e = 0; e < extraAudioClips[i].events.Count; e++) {
				// play only if current car or not
				if ((extraAudioClips[i].playIfImCurrentCar && currentCar) || !extraAudioClips[i].playIfImCurrentCar) {
					switch (extraAudioClips[i].events[e]) {
						// In each event case a true condition offers a play, and a false one
						// resets the play counter so the next occurrence can play again.
						case IRDSAudioEvents.Avoiding:
							if (avoiding) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.AvoidingLeft:
							if (avoidingLeft) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.AvoidingRight:
							if (avoidingRight) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						
						case IRDSAudioEvents.Backfire:
							if (backfire) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.Braking:
							if (braking) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.Crash:
							if (collision) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.Physic_Material:
							// Contact only unmutes; the volume option drives playback. Clearing
							// the flag means the next frame needs new contact.
							if (extraAudioClips[i].isTouchingMaterial) {
								extraAudioClips[i].source.mute = false;
								extraAudioClips[i].isTouchingMaterial = false;
							}					
							else {
								extraAudioClips[i].source.mute = true;
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.Overtake:
							if (overtaking) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.OvertakeLeft:
							if (overtakingLeft) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.OvertakeRight:
							if (overtakingRight) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.PlaceOnRace:
							// Like the win and loss cases, this depends on raceEnded, which is not
							// cleared here and stays set until outside code changes it.
							if (raceEnded && racePosition == extraAudioClips[i].endRacePlaceNumber) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.Scratch:
							if (scratching) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.Shifting:
							if (shifting) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.StartEngine:
							if (startingEngine) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.TurboBlowoff:
							if (turboBlowingOff) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.WinningRace:
							if (raceEnded && racePosition == 1) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.LossingRace:
							if (raceEnded && racePosition != 1) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						case IRDSAudioEvents.Nitro:
							if (carController.activateNitro) {
								PlaySoundByEvent(extraAudioClips[i]);
							}
							else {
								extraAudioClips[i].numberOfTimesPlayed = 0;
							}
							break;
						
						// OTHER OPTIONS
						case IRDSAudioEvents.None:
							// Manual control runs only for entries with onOffManualCtrl; other
							// None entries are left to their volume option.
							if (extraAudioClips[i].onOffManualCtrl) {
								
								
								bool buttonPressed = false;
								switch (extraAudioClips[i].buttonEvents) {
									case IRDSButtonEvents.GetButton:
										buttonPressed = Input.GetButton(extraAudioClips[i].onOffInput);
										break;
									case IRDSButtonEvents.GetButtonDown:
										buttonPressed = Input.GetButtonDown(extraAudioClips[i].onOffInput);
										break;
									case IRDSButtonEvents.GetButtonUp:
										buttonPressed = Input.GetButtonUp(extraAudioClips[i].onOffInput);
										break;
								}
								
								
								// The 0.2 s debounce stops a held GetButton from toggling every
								// frame; lastimeButtonPress also spaces the rate-limited plays.
								if (extraAudioClips[i].isSwitch == true && buttonPressed == true && (Time.time - extraAudioClips[i].lastimeButtonPress > 0.2f)) {
									extraAudioClips[i].lastimeButtonPress = Time.time;
									if (extraAudioClips[i].source.isPlaying) {
										extraAudioClips[i].source.Stop();
									}
									else {
										extraAudioClips[i].source.Play();
									}
								}
								else if (!extraAudioClips[i].isSwitch && buttonPressed == true) {
									
									// Simple play only
									if (!extraAudioClips[i].source.isPlaying && !extraAudioClips[i].playOneShot) {
										extraAudioClips[i].source.Play();
									}
									
									// with rate
									if (extraAudioClips[i].playOneShot && Time.time - extraAudioClips[i].lastimeButtonPress > extraAudioClips[i].rate) {
										extraAudioClips[i].source.PlayOneShot(extraAudioClips[i].audio);
										extraAudioClips[i].lastimeButtonPress = Time.time;
									}
								}						
								else if (!extraAudioClips[i].isSwitch && !extraAudioClips[i].playOneShot) {
									extraAudioClips[i].source.Stop();
								}
							}
							break;
					}
				}
			}

			// use curves for engine dependent audio sources
			if (extraAudioClips[i].useCurves && extraAudioClips[i].engineDependent) {
				// Multiplies the volume set above, so the curves scale rather than replace it.
				extraAudioClips[i].source.volume *= extraAudioClips[i].rpmVol.Evaluate(drivetrain.ca) * extraAudioClips[i].throttleVol.Evaluate(drivetrain.Cy);
				extraAudioClips[i].source.pitch = extraAudioClips[i].rpmPitch.Evaluate(drivetrain.ca);
				
				// A drivetrain.ca of exactly 0 stops the source outright.
				if (drivetrain.ca == 0) {
					extraAudioClips[i].source.Stop();
				}
				else {
					if (!extraAudioClips[i].source.isPlaying && extraAudioClips[i].source.volume != 0) {
						extraAudioClips[i].source.Play();
					}
				}
			}
		}


		// Clearing makes these flags last one frame; avoiding, overtaking and raceEnded are not
		// cleared and stay until outside code resets them.
		backfire = false;
		braking = false;
		collision = false;
		scratching = false;
		shifting = false;
		startingEngine = false;
		turboBlowingOff = false;
		currentCar = false;
	}


	void PlaySoundByEvent (IRDSAudioClips audioClip) {
		bool playsUsedUp = false;
		
		// Looping entries never play here; their playback comes from the volume options.
		if (!audioClip.loop) {
			if (audioClip.isPerNumberOfPlays) {
				// With isPerNumberOfPlays the counter caps plays per event occurrence; after
				// reaching the cap, playsUsedUp blocks further plays until the event flag goes
				// false and the counter is reset.
				if (audioClip.numberOfTimesPlayed < audioClip.numberOfPlaysPerEvent) {
					audioClip.numberOfTimesPlayed++;
				}
				else {
					playsUsedUp = true;
				}
			}
			
			// Example: timeInterval 2 and lastTimePlayed 10 allow the next play only once
			// Time.time passes 12. The counter above has already advanced even if the interval
			// blocks the play.
			if (audioClip.isTimeInterval && Time.time - audioClip.timeInterval > audioClip.lastTimePlayed && !playsUsedUp) {
				audioClip.lastTimePlayed = Time.time;
				audioClip.source.PlayOneShot(audioClip.audio);
			}
			else if (!playsUsedUp && !audioClip.isTimeInterval) {
				audioClip.source.PlayOneShot(audioClip.audio);
			}
		}
	}

	// System Variables	
	public bool backfire;
	public bool startingEngine;
	public bool avoiding;
	public bool avoidingLeft;
	public bool avoidingRight;
	public bool overtaking;
	public bool overtakingLeft;
	public bool overtakingRight;
	public bool shifting;
	public bool braking;
	public bool scratching;
	public bool turboBlowingOff;
	public bool collision;
	public bool raceEnded;
	public bool currentCar;
	public int racePosition;

	/// <summary>
	/// Filled in Start with indices into extraAudioClips.
	/// </summary>
	public List<int> audioWithMaterialsIndex;
	/// <summary>
	/// Holds the last seen state for start-engine edge detection in Update.
	/// </summary>
	public bool startedEngine;
	/// <summary>
	/// Allocated in CreateTireBumpSound with one timestamp per wheel.
	/// </summary>
	public float[] lastTireBumpTime;
}
