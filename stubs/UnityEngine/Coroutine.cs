// Stand-in for the game engine's Coroutine (UnityEngine API): a running IEnumerator the Engine loop resumes by its yields.
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object wait;        // what the last yield waits on
		internal int resumeFrame;    // earliest frame to resume
		internal float resumeTime;   // for WaitForSeconds

		internal bool HasRoutine(IEnumerator r) { return routine == r; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// a yielded object the loop keeps waiting on while KeepWaiting is true (WWW implements it)
	internal interface IYieldWait { bool KeepWaiting { get; } }

	// a component the loop ticks once a frame while its object is active (and it is enabled, if a Behaviour)
	internal interface IFrameTick { void FrameTick(); }
}
