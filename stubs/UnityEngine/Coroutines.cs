// Stand-in for the game engine's (Unity's) coroutines: a coroutine runs until its first yield when
// started, then resumes after Update on later frames. Yields understood: null, WaitForSeconds (game
// time), WaitForEndOfFrame, another Coroutine, a nested IEnumerator and CustomYieldInstruction.
// A coroutine stops when its object is disabled or destroyed, or when it throws (logged).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool endOfFrame;
        internal Coroutine waitFor;
        internal CustomYieldInstruction custom;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() => running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        internal static void Stop(Coroutine c)
        {
            if (c != null) Finish(c);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in running.Where(c => c.owner == owner && c.routine == routine).ToList()) Finish(c);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var c in running.Where(c => c.owner == owner && c.methodName == methodName).ToList()) Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in running.Where(c => ReferenceEquals(c.owner, owner)).ToList()) Finish(c);
        }

        /// <summary>Resumes every coroutine whose wait is over: after Update, or at the end of the frame.</summary>
        internal static void Step(bool endOfFrame)
        {
            foreach (var c in running.ToList())
            {
                if (c.done || !Ready(c, endOfFrame)) continue;
                Advance(c);
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.endOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (c.waitFor != null) return c.waitFor.done;
            if (c.custom != null) return !c.custom.keepWaiting;
            return Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime - 1e-4f;
        }

        /// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
        static void Advance(Coroutine c)
        {
            c.endOfFrame = false;
            c.waitFor = null;
            c.custom = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) Finish(c);
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        c.resumeFrame = Time.frameCount + 1;
                        // Time.time in this stub never scales with Time.timeScale, so this wait
                        // counts unscaled frames of 1/60 s, while Unity's WaitForSeconds counts
                        // scaled time.
                        c.resumeTime = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.endOfFrame = true;
                        return;
                    case Coroutine other:
                        if (other.done) continue;
                        c.waitFor = other;
                        return;
                    case CustomYieldInstruction custom:
                        if (!custom.keepWaiting) continue;
                        c.custom = custom;
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    default:
                        c.resumeFrame = Time.frameCount + 1;
                        c.resumeTime = 0;
                        return;
                }
            }
        }
    }
}
