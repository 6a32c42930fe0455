// Stand-in for the HOTween tween library: the HOTween entry points (To, From, Complete, Kill) and
// the hidden runner object whose Update advances every playing tween and sequence by the frame's
// game time.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        /// <summary>Tweens and sequences not inside a sequence, playing or (a sequence before Play) waiting.</summary>
        static readonly List<TweenComponent> tweens = new List<TweenComponent>();
        static HOTweenRunner runner;

        /// <summary>Tweens the named properties of the target from their values at its start to the given ones.</summary>
        public static Tweener To(object target, float duration, TweenParms parms) => Create(target, duration, parms, false);

        /// <summary>Puts the named properties to the given values now and tweens them back to their current ones.</summary>
        public static Tweener From(object target, float duration, TweenParms parms) => Create(target, duration, parms, true);

        static Tweener Create(object target, float duration, TweenParms parms, bool isFrom)
        {
            var tween = new Tweener(target, duration, parms, isFrom);
            tween.Play();
            return tween;
        }

        /// <summary>Jumps every tween and sequence with this id to its end, firing what it passes; returns how many.</summary>
        public static int Complete(string id) => ForEach(Matching(id), true);

        /// <summary>Jumps every tween on this target (and every sequence holding one) to its end; returns how many.</summary>
        public static int Complete(object target) => ForEach(Matching(target), true);

        /// <summary>Stops every tween and sequence with this id where it is, firing nothing; returns how many.</summary>
        public static int Kill(string id) => ForEach(Matching(id), false);

        /// <summary>Stops every tween on this target (and every sequence holding one), firing nothing; returns how many.</summary>
        public static int Kill(object target) => ForEach(Matching(target), false);

        /// <summary>A string matches the tweens and sequences with that id; anything else, those on it as a target.</summary>
        static System.Predicate<TweenComponent> Matching(object idOrTarget) =>
            idOrTarget is string id ? t => t.id == id : t => idOrTarget != null && t.HasTarget(idOrTarget);

        static int ForEach(System.Predicate<TweenComponent> match, bool complete)
        {
            DropIfReset();
            int count = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.IsDone || !match(t)) continue;
                count++;
                if (complete) t.CompleteNow();
                else t.killed = true;
            }
            tweens.RemoveAll(t => t.IsDone);
            return count;
        }

        internal static void Add(TweenComponent tween)
        {
            EnsureRunner();
            if (!tweens.Contains(tween)) tweens.Add(tween);
        }

        internal static void Remove(TweenComponent tween) => tweens.Remove(tween);

        /// <summary>The engine's reset destroys the runner: the tweens of before are dropped with it.</summary>
        static void DropIfReset()
        {
            if (runner == null) tweens.Clear();
        }

        static void EnsureRunner()
        {
            if (runner != null) return;
            tweens.Clear();
            var go = new GameObject("HOTween") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<HOTweenRunner>();
            runner.hideFlags = HideFlags.HideAndDontSave;
        }

        /// <summary>One frame: every playing tween moves on; one that throws is logged and dropped.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.IsDone || !t.playing || t.inSequence) continue;
                try
                {
                    t.Step(deltaTime);
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                    t.killed = true;
                }
            }
            tweens.RemoveAll(t => t.IsDone);
        }
    }

    /// <summary>The hidden object that gives the tweens their frames.</summary>
    internal sealed class HOTweenRunner : MonoBehaviour
    {
        void Update() => HOTween.Update(Time.deltaTime);
    }
}
