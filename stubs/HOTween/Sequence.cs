// Stand-in for the HOTween tween library: Sequence, a timeline of tweens and callbacks placed at
// given times. It waits for Play(), then drives the tweens put in it (they no longer run on their
// own) and fires each callback when its time is passed.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class Sequence : TweenComponent
    {
        sealed class Item
        {
            internal double time;
            internal TweenComponent tween;
            internal TweenDelegate.TweenCallback callback;
            internal bool done;
        }

        /// <summary>In time order; items at the same time keep the order they were added in.</summary>
        readonly List<Item> items = new List<Item>();
        double duration;

        public Sequence() : this(new SequenceParms())
        {
        }

        public Sequence(SequenceParms parms)
        {
            id = parms.id;
            onStart = parms.onStart;
            onComplete = parms.onComplete;
            HOTween.Add(this);
        }

        internal override double Duration => duration;

        internal override bool HasTarget(object target) => items.Exists(i => i.tween != null && i.tween.HasTarget(target));

        /// <summary>Puts the tween (or sequence) at this time of the sequence; it starts when the sequence gets there.</summary>
        public void Insert(float time, IHOTweenComponent twMember)
        {
            var tween = (TweenComponent)twMember;
            HOTween.Remove(tween);
            tween.inSequence = true;
            tween.playing = false;
            Add(new Item { time = time, tween = tween });
            duration = Math.Max(duration, time + tween.Duration);
        }

        /// <summary>Puts the tween (or sequence) at the current end of the sequence.</summary>
        public void Append(IHOTweenComponent twMember) => Insert((float)duration, twMember);

        /// <summary>Makes the sequence this much longer.</summary>
        public void AppendInterval(float duration) => this.duration += duration;

        public void InsertCallback(float time, TweenDelegate.TweenCallback callback)
        {
            Add(new Item { time = time, callback = callback });
            duration = Math.Max(duration, time);
        }

        void Add(Item item)
        {
            int at = items.Count;
            while (at > 0 && items[at - 1].time > item.time) at--;
            items.Insert(at, item);
        }

        internal override void GoTo(double time)
        {
            if (IsDone || !Begin()) return;
            elapsed = Math.Max(0, time);
            bool allDone = true;
            foreach (var item in items.ToArray())
            {
                if (IsDone) return;
                if (item.done) continue;
                if (elapsed < item.time - Epsilon)
                {
                    allDone = false;
                    break;
                }
                if (item.callback != null)
                {
                    item.done = true;
                    Fire(item.callback);
                }
                else
                {
                    item.tween.GoTo(Math.Max(0, elapsed - item.time));
                    item.done = item.tween.IsDone;
                    allDone &= item.done;
                }
            }
            if (allDone && elapsed >= duration - Epsilon) Finish();
        }

        internal override void CompleteNow()
        {
            if (IsDone || !Begin()) return;
            foreach (var item in items.ToArray())
            {
                if (IsDone) return;
                if (item.done) continue;
                item.done = true;
                if (item.callback != null) Fire(item.callback);
                else item.tween.CompleteNow();
            }
            elapsed = Math.Max(elapsed, duration);
            Finish();
        }
    }
}
