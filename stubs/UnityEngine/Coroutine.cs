// Stand-in for the Unity engine: coroutines and the things they yield (run by EngineHost.Step).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Only 0 or 1 here; Unity's progress also reports intermediate values during a load.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal string mName;
		internal bool mDone;
		private readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		private object mWait;
		private int mReadyFrame;
		private double mResumeTime;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { mOwner = owner, mName = name };
			if (routine == null) { c.mDone = true; return c; }
			c.mStack.Push(routine);
			EngineHost.sCoroutines.Add(c);
			c.Advance();
			return c;
		}

		internal bool Alive { get { return !mDone && !mOwner.mDestroyed; } }
		internal bool WaitsEndOfFrame { get { return mWait is WaitForEndOfFrame; } }

		internal bool Ready
		{
			get
			{
				if (Time.frameCount < mReadyFrame || mWait is WaitForEndOfFrame) return false;
				if (mWait is WaitForSeconds) return EngineHost.sTime >= mResumeTime - 1e-6;
				if (mWait is Coroutine c) return c.mDone;
				if (mWait is AsyncOperation op) return op.isDone;
				if (mWait is WWW w) return w.Wait();
				return true;
			}
		}

		// Runs to the next yield; a yielded IEnumerator runs nested, in place.
		internal void Advance()
		{
			while (mStack.Count > 0 && Alive)
			{
				IEnumerator top = mStack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); break; }
				if (!moved) { mStack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { mStack.Push(nested); continue; }
				mWait = y;
				// Resumed in the order they yielded, as Unity does (a routine started from another resumes first).
				EngineHost.sCoroutines.Remove(this);
				EngineHost.sCoroutines.Add(this);
				mReadyFrame = Time.frameCount + (y is WaitForEndOfFrame ? 0 : 1);
				if (y is WaitForSeconds ws) mResumeTime = EngineHost.sTime + ws.mSeconds;
				return;
			}
			mDone = true;
		}
	}
}
