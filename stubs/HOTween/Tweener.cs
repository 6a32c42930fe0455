// Stand-in for the HOTween tween library: Tweener, which moves named properties or fields of one
// target (found by reflection) from their values at its start to the given ones, with easing and
// loops; and the easing formulas.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public class Tweener : TweenComponent
    {
        readonly object target;
        readonly float duration;
        readonly List<PropTween> props = new List<PropTween>();
        readonly EaseType easeType;
        readonly float amplitude, period;
        readonly int loops;
        readonly LoopType loopType;
        bool captured;

        internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
        {
            this.target = target;
            this.duration = Mathf.Max(0f, duration);
            easeType = parms.easeType;
            amplitude = parms.amplitude;
            period = parms.period;
            loops = parms.loops == 0 ? 1 : parms.loops;
            loopType = parms.loopType;
            id = parms.id;
            onStart = parms.onStart;
            onComplete = parms.onComplete;
            if (TargetGone()) return;
            foreach (var p in parms.props)
            {
                var prop = PropTween.Create(target, p.Key, p.Value);
                if (prop != null) props.Add(prop);
            }
            if (isFrom)
            {
                // From: the values are taken now and the target jumps to the given ones at once.
                foreach (var p in props) p.Capture(true);
                captured = true;
                Apply(0, 0f);
            }
        }

        internal override double Duration => loops < 0 ? double.PositiveInfinity : (double)duration * loops;

        internal override bool HasTarget(object other) => ReferenceEquals(target, other);

        /// <summary>A destroyed engine object, or a component of a destroyed game object.</summary>
        bool TargetGone()
        {
            if (target is UnityEngine.Object o)
                return o == null || (o is Component c && c.gameObject == null);
            return target == null;
        }

        bool Prepare()
        {
            if (IsDone) return false;
            if (TargetGone())
            {
                killed = true;
                return false;
            }
            if (!Begin()) return false;
            if (!captured)
            {
                captured = true;
                foreach (var p in props) p.Capture(false);
            }
            return true;
        }

        internal override void GoTo(double time)
        {
            if (!Prepare()) return;
            elapsed = Math.Max(0, time);
            if (elapsed >= Duration - Epsilon)
            {
                Apply(loops - 1, 1f);
                Finish();
            }
            else if (duration <= 0)
            {
                Apply(0, 1f);
            }
            else
            {
                int cycle = (int)Math.Floor(elapsed / duration);
                Apply(cycle, (float)((elapsed - cycle * (double)duration) / duration));
            }
        }

        internal override void CompleteNow()
        {
            if (!Prepare()) return;
            if (loops >= 0)
            {
                GoTo(Duration);
                return;
            }
            int cycle = duration <= 0 ? 0 : (int)Math.Floor(elapsed / duration + Epsilon);
            if (cycle > 0 && elapsed - cycle * (double)duration < Epsilon) cycle--;
            Apply(cycle, 1f);
            Finish();
        }

        /// <summary>Sets every property to where it is at this fraction of this cycle.</summary>
        void Apply(int cycle, float fraction)
        {
            if (loopType == LoopType.Yoyo && cycle % 2 == 1) fraction = 1f - fraction;
            float eased = Easing.Evaluate(easeType, fraction, duration, amplitude, period);
            foreach (var p in props) p.Apply(eased);
        }
    }

    internal static class Easing
    {
        internal static float Evaluate(EaseType type, float t, float duration, float amplitude, float period)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (type)
            {
                case EaseType.Linear:
                    return t;
                case EaseType.EaseOutBack:
                {
                    const float s = 1.70158f;
                    float u = t - 1f;
                    return u * u * ((s + 1f) * u + s) + 1f;
                }
                case EaseType.EaseOutElastic:
                {
                    // Decaying sine around the end value; the period is in seconds of the tween.
                    float p = period > 0f && duration > 0f ? period / duration : 0.3f;
                    float a = amplitude;
                    float shift;
                    if (a < 1f)
                    {
                        a = 1f;
                        shift = p / 4f;
                    }
                    else
                    {
                        shift = p / (2f * Mathf.PI) * MathF.Asin(1f / a);
                    }
                    return a * MathF.Pow(2f, -10f * t) * MathF.Sin((t - shift) * 2f * Mathf.PI / p) + 1f;
                }
                // Every ease type not listed above, such as EaseInQuad or EaseInOutSine, follows
                // the EaseOutQuad curve in this stub, while HOTween gives each ease type its own
                // formula.
                default:
                    return -t * (t - 2f);
            }
        }
    }
}
