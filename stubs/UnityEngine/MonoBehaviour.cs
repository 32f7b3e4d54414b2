// Stand-in for the Unity engine: MonoBehaviour (lifecycle flags and coroutines; the engine loop lives in EngineHost).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken, mStarted;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }

		// By name only stops coroutines started by name, as in Unity.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineHost.sCoroutines)
				if (c.mOwner == this && c.mName == methodName) c.mDone = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineHost.sCoroutines)
				if (c.mOwner == this) c.mDone = true;
		}
	}
}
