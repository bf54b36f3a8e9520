// Stand-in for UnityEngine.MonoBehaviour and its coroutines (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// AsyncOperation): a coroutine runs to its first yield at once, then resumes on the frame loop (null: next frame;
// WaitForSeconds: simulated clock; WaitForEndOfFrame: at the frame's end, once it is drawn; WWW / AsyncOperation: when done;
// Coroutine: when it has finished). It dies with its behaviour or object.
using System.Collections;
using System.Linq;
using UnityStub;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.Methods(GetType(), methodName).FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1));
			var routine = m == null ? null : Engine.Invoke(this, m, value == null ? null : new[] { value }, false) as IEnumerator;
			if (routine != null) return StartCoroutine(routine, methodName);
			Engine.Write(string.Format("ERROR: Coroutine '{0}' couldn't be started!", methodName));
			return null;
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (!gameObject.activeInHierarchy)
			{
				Engine.Write(string.Format("ERROR: Coroutine couldn't be started because the the game object '{0}' is inactive!", name));
				return null;
			}
			var co = new Coroutine { owner = this, routine = routine, methodName = methodName };
			Engine.coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(string methodName) { Stop(c => c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Stop(c => c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Stop(c => c == routine); }
		public void StopAllCoroutines() { Stop(c => true); }
		void Stop(System.Func<Coroutine, bool> match)
		{
			foreach (var co in Engine.coroutines.ToArray()) if (co.owner == (object)this && match(co)) co.Finish();
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
		/// <summary>
		/// Only 0 or 1 here; Unity's progress also passes through values in between.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object wait;
		internal double resumeAt;
		internal int waitFrame;
		internal bool done;

		internal bool Ready
		{
			get
			{
				switch (wait)
				{
					case WaitForSeconds _: return Engine.now + 1e-5 >= resumeAt;
					case WaitForEndOfFrame _: return Engine.drawn;
					case WWW w: return w.isDone;
					case Coroutine c: return c.done;
					case AsyncOperation op: return op.isDone;
					default: return Engine.frameCount > waitFrame;
				}
			}
		}

		// pending work that frames will finish (timers and unfinished inner coroutines are not)
		internal bool Busy { get { return !done && !(wait is WaitForSeconds) && !(wait is Coroutine c && !c.done); } }

		internal void Step()
		{
			bool more;
			try { more = routine.MoveNext(); }
			catch (System.Exception e) { Engine.LogException(e); more = false; }
			if (done) return;
			if (!more) { Finish(); return; }
			wait = routine.Current;
			waitFrame = Engine.frameCount;
			if (wait is WaitForSeconds s) resumeAt = Engine.now + s.seconds;
		}

		internal void Finish()
		{
			done = true;
			Engine.coroutines.Remove(this);
		}
	}
}
