// Stand-in for the Unity engine (UnityEngine): only the members the client scripts call; no rendering.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Base of the scripts. The engine loop calls their message methods by name (Awake, OnEnable,
    /// Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable), public or not.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        /// <summary>Runs the routine up to its first yield now, then once per frame in the engine loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(co);
            co.Step();
            return co;
        }

        /// <summary>Calls the named method, public or not, after the given seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            EngineLoop.invokes.Add(new EngineLoop.Invocation { target = this, method = methodName, due = Time.time + time });
        }

        /// <summary>Whether an Invoke of the named method is pending.</summary>
        public bool IsInvoking(string methodName)
        {
            return EngineLoop.invokes.Exists(i => i.target == this && i.method == methodName);
        }

        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>Base of the values a coroutine yields.</summary>
    public class YieldInstruction { }

    /// <summary>Resumes a coroutine after the given seconds of game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Resumes a coroutine after the next FixedUpdate step.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>
    /// A running routine. It waits for null (next frame), WaitForSeconds, WaitForFixedUpdate, another
    /// Coroutine, or runs a yielded IEnumerator to its end first.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool done;
        object waiting;
        float resumeAt;
        int resumeFrame, resumeFixed;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        /// <summary>Whether the coroutine may go on in this phase of the loop.</summary>
        internal bool Ready(bool fixedPhase)
        {
            if (done) return false;
            if (waiting is WaitForFixedUpdate) return fixedPhase && EngineLoop.fixedCount >= resumeFixed;
            if (fixedPhase) return false;
            var other = waiting as Coroutine;
            if (other != null) return other.done;
            if (waiting is WaitForSeconds) return Time.time >= resumeAt;
            return Time.frameCount >= resumeFrame;
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (System.Exception e) { Debug.LogError(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                waiting = top.Current;
                var nested = waiting as IEnumerator;
                if (nested != null) { stack.Push(nested); continue; }
                var secs = waiting as WaitForSeconds;
                if (secs != null) resumeAt = Time.time + secs.seconds;
                resumeFrame = Time.frameCount + 1;
                resumeFixed = EngineLoop.fixedCount + 1;
                return;
            }
        }
    }
}
