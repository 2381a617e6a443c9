// Stand-in for the Unity engine's MonoBehaviour and coroutine types, written for this project's callers.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal readonly IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object waitingFor;
		internal float resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public bool useGUILayout { get; set; } = true;

		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
		public bool IsInvoking() { return Engine.invokes.Any(i => i.owner == this); }
		public bool IsInvoking(string methodName) { return Engine.invokes.Any(i => i.owner == this && i.method == methodName); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Engine.coroutines.Add(co);
			Engine.Resume(co);
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Messages.Find(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var ps = m.GetParameters();
			var routine = (IEnumerator)m.Invoke(this, ps.Length == 0 ? new object[0] : new[] { value });
			var co = StartCoroutine(routine);
			if (co != null) co.methodName = methodName;
			return co;
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(c => c.owner == this && c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(c => c.owner == this && c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(c => c == routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(c => c.owner == this); }
	}
}
