// Stand-in for the HOTween tween library: what tweens and sequences share (id, start and complete
// callbacks, Kill, Complete, WaitForCompletion) and the life cycle the runner drives.
using System;
using System.Collections;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public interface IHOTweenComponent
    {
        string id { get; set; }
        bool isComplete { get; }
        void Play();
        void Kill();
        void Complete();
        /// <summary>Waits (yields null each frame) until the tween has completed or been killed.</summary>
        IEnumerator WaitForCompletion();
    }
}

namespace Holoville.HOTween.Core
{
    /// <summary>Base of Tweener and Sequence: time goes to GoTo, which fires OnStart and OnComplete.</summary>
    public abstract class TweenComponent : IHOTweenComponent
    {
        /// <summary>Slack for float time sums: 60 frames of 1/60 s make one second.</summary>
        internal const double Epsilon = 1e-5;

        internal TweenDelegate.TweenCallback onStart, onComplete;
        internal bool playing, inSequence, started, completed, killed;
        internal double elapsed;

        public string id { get; set; }
        public bool isComplete => completed;
        internal bool IsDone => completed || killed;

        /// <summary>Length in seconds, all loops included; infinity for endless loops.</summary>
        internal abstract double Duration { get; }

        /// <summary>Moves to this time since the start, firing what it passes; completes at the end.</summary>
        internal abstract void GoTo(double time);

        /// <summary>Jumps to the end (an endless loop: the end of the current cycle) and completes.</summary>
        internal abstract void CompleteNow();

        internal abstract bool HasTarget(object target);

        internal void Step(double deltaTime) => GoTo(elapsed + deltaTime);

        /// <summary>Fires OnStart the first time; false when that callback has ended this tween.</summary>
        internal bool Begin()
        {
            if (!started)
            {
                started = true;
                Fire(onStart);
            }
            return !IsDone;
        }

        internal void Finish()
        {
            if (IsDone) return;
            completed = true;
            Fire(onComplete);
        }

        /// <summary>Runs a game callback; an exception is logged and the tweens go on.</summary>
        internal static void Fire(TweenDelegate.TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        public void Play()
        {
            if (IsDone || inSequence) return;
            playing = true;
            HOTween.Add(this);
        }

        public void Kill()
        {
            killed = true;
            HOTween.Remove(this);
        }

        public void Complete()
        {
            CompleteNow();
            HOTween.Remove(this);
        }

        public IEnumerator WaitForCompletion()
        {
            while (!IsDone) yield return null;
        }
    }
}
