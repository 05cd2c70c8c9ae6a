// Stand-in for the game engine's MonoBehaviour (UnityEngine API): script base with Invoke and coroutines run by the Engine loop.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{

		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { Engine.invokes.RemoveAll(e => e.owner == (object)this); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(e => e.owner == (object)this && e.method == methodName); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var r = Engine.CallMessage(this, methodName, value, true) as IEnumerator;
			return r == null ? null : Engine.StartRoutine(this, r, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopRoutines(this, c => c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopRoutines(this, c => c.HasRoutine(routine)); }
		public void StopCoroutine(Coroutine routine) { Engine.StopRoutines(this, c => c == (object)routine); }
		public void StopAllCoroutines() { Engine.StopRoutines(this, c => true); }
	}
}
