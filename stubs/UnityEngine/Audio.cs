// Stand-in for the Unity engine: audio. Nothing is heard; AudioSource keeps its state and plays for the
// clip's length in real time (a looping source until Stop; a clip of length 0 has finished by the next frame).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float mLength;

		internal AudioClip() { }
		public float length { get { return mLength; } }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop, playOnAwake = true, ignoreListenerVolume;

		bool mPlaying;
		float mStart;
		int mPlayFrame = -1;

		float Elapsed { get { return Time.realtimeSinceStartup - mStart; } }

		public void Play()
		{
			mPlaying = clip != null;
			mStart = Time.realtimeSinceStartup;
			mPlayFrame = Time.frameCount;
		}

		public void Stop() { mPlaying = false; }

		// A one-shot mixes over the source without changing what it plays.
		public void PlayOneShot(AudioClip clip) { }

		public bool isPlaying
		{
			get
			{
				if (!mPlaying || clip == null)
					return false;
				if (clip.length <= 0f)
					return loop || mPlayFrame == Time.frameCount;
				return loop || Elapsed < clip.length;
			}
		}

		public float time
		{
			get
			{
				if (!mPlaying || clip == null || clip.length <= 0f)
					return 0f;
				return loop ? Elapsed % clip.length : Mathf.Min(Elapsed, clip.length);
			}
			set { mStart = Time.realtimeSinceStartup - value; }
		}
	}
}
