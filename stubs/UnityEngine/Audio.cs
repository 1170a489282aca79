// Stand-in for the Unity engine, which these machines lack: it plays no sound, and a source keeps
// what it was given.
using System.Collections.Generic;

namespace UnityEngine {
	public class AudioClip : Object {
		public float length { get; private set; }

		// A blank clip, only a name and a length.
		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}



	public class AudioSource : Component {
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public bool playOnAwake;
		public float pitch = 1;
		// Each clip given to PlayOneShot, in order.
		public readonly List<AudioClip> oneShots = new List<AudioClip>();
		private float keptVolume = 1;
		private bool played;
		private float playTime;

		public float volume {
			get { return keptVolume; }
			set { keptVolume = Mathf.Clamp01(value); }
		}

		// A clip that does not loop ends once its length has passed.
		public bool isPlaying {
			get { return played && clip != null && (loop || Time.time - playTime < clip.length); }
		}

		public void Play () {
			played = true;
			playTime = Time.time;
		}

		public void Stop () {
			played = false;
		}

		public void PlayOneShot (AudioClip clip) {
			oneShots.Add(clip);
		}
	}
}
