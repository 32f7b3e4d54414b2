// Stand-in for the Unity engine: legacy Animation. Clips hold no keys here, so a clip played has
// finished by the next frame.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		string mClip;
		int mPlayFrame = -1;

		public bool Play(string animation)
		{
			mClip = animation;
			mPlayFrame = Time.frameCount;
			return true;
		}

		public bool isPlaying { get { return mPlayFrame == Time.frameCount; } }
		public bool IsPlaying(string name) { return isPlaying && name == mClip; }
	}
}
