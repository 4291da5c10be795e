// Stand-in for the Unity engine's coroutine types: what a coroutine may yield, and the Coroutine
// handle StartCoroutine returns. EngineLoop runs them.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// Resumes once this many seconds of game time have passed.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;

		public WaitForSeconds(float seconds)
		{
			mSeconds = seconds;
		}
	}

	// Resumes at the end of the frame, after LateUpdate.
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A running routine; yielding it waits until it has finished.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal string mMethodName;
		internal bool mDone;
		// What the routine last yielded, the frame it did so, and when a WaitForSeconds ends.
		internal object mWait;
		internal int mYieldFrame;
		internal float mResumeTime;
		// The run of RunCoroutines that last resumed it, so one run resumes it once.
		internal int mPhase;

		internal Coroutine()
		{
		}
	}

	// A level loading in the background (Application.LoadLevelAdditiveAsync).
	public class AsyncOperation : YieldInstruction
	{
		internal bool mDone;

		public bool isDone
		{
			get { return mDone; }
		}

		public float progress
		{
			get { return mDone ? 1f : 0f; }
		}
	}
}
