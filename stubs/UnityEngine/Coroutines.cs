// Stand-in for Unity's coroutines and Invoke: yield instructions and the schedulers the frame loop drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object waitFor;     // what the last yield returned
		internal float waitUntil;    // for WaitForSeconds: game time
		internal int waitFrame;      // earliest frame to resume in
		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> all = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner || owner.go == null || !owner.go.activeNotified)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + (owner ? owner.name : "") + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			all.Add(c);
			Step(c);
			return c;
		}

		internal static Coroutine StartByName(MonoBehaviour owner, string methodName, object value, bool hasValue)
		{
			MethodInfo m = Messages.Find(owner.GetType(), methodName, hasValue ? 1 : 0) ?? Messages.Find(owner.GetType(), methodName, hasValue ? 0 : 1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
			IEnumerator e = (IEnumerator)Messages.Invoke(owner, m, args);
			return Start(owner, e, methodName);
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in all) if (c.owner == (object)owner && c.methodName == methodName) c.done = true;
		}
		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in all) if (c.owner == (object)owner) c.done = true;
		}

		// Runs the routine up to its next yield and records what it waits for.
		static void Step(Coroutine c)
		{
			if (c.done) return;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Engine.Report(e); more = false; }
			if (!more || !c.owner || !c.owner.go.activeNotified) { Finish(c); return; }
			object y = c.routine.Current;
			c.waitFrame = Time.frameCount + 1;
			if (y is IEnumerator nested) y = Start(c.owner, nested, null);
			c.waitFor = y;
			if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
			else if (y is WaitForEndOfFrame) c.waitFrame = Engine.inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
			else if (y is Coroutine) c.waitFrame = 0;
		}

		// A routine waiting on this one resumes at once, as in Unity.
		static void Finish(Coroutine c)
		{
			c.done = true;
			foreach (Coroutine p in all.ToArray()) if (!p.done && p.waitFor == c) Step(p);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object y = c.waitFor;
			if (Time.frameCount < c.waitFrame) return false;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			// A WaitForFixedUpdate resumes in the pass after Update of the next frame here. Unity
			// resumes it after the next physics step.
			if (y is WaitForFixedUpdate) return true;
			if (y is WaitForSeconds) return Time.time >= c.waitUntil;
			if (y is Coroutine sub) return sub.done;
			if (y is WWW www) return www.isDone;
			if (y is AsyncOperation op) return op.isDone;
			return true;
		}

		// Resumes every routine whose wait is over (after Update, or at the end of the frame).
		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine c in all.ToArray())
				if (!c.done && Ready(c, endOfFrame)) Step(c);
			all.RemoveAll(c => c.done);
		}

		internal static void Clear() { foreach (Coroutine c in all) c.done = true; all.Clear(); }
	}

	internal static class Invokes
	{
		sealed class Call { public MonoBehaviour owner; public string name; public float due; public float repeat; public bool cancelled; }
		static readonly List<Call> calls = new List<Call>();

		internal static void Add(MonoBehaviour owner, string name, float time, float repeat)
		{
			calls.Add(new Call { owner = owner, name = name, due = Time.time + time, repeat = repeat });
		}
		internal static void Cancel(MonoBehaviour owner, string name)
		{
			foreach (Call c in calls) if (c.owner == (object)owner && (name == null || c.name == name)) c.cancelled = true;
			calls.RemoveAll(c => c.cancelled);
		}
		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			foreach (Call c in calls) if (!c.cancelled && c.owner == (object)owner && (name == null || c.name == name)) return true;
			return false;
		}

		// Fires the calls that are due, in game time.
		internal static void Run()
		{
			foreach (Call c in calls.ToArray())
			{
				if (c.cancelled || Time.time < c.due) continue;
				if (!c.owner) { c.cancelled = true; continue; }
				if (c.repeat > 0f) c.due += c.repeat; else c.cancelled = true;
				MethodInfo m = Messages.Find(c.owner.GetType(), c.name, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + c.owner.GetType().Name + "." + c.name + " couldn't be called.");
				else Messages.Invoke(c.owner, m, null);
			}
			calls.RemoveAll(c => c.cancelled);
		}

		internal static void Clear() { calls.Clear(); }
	}
}
