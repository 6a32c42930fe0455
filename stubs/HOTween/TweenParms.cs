// Stand-in for the HOTween tween library: the settings a tween or sequence is built from (TweenParms,
// SequenceParms), the callback delegate, and the ease, loop and path kinds the game names.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();
    }
}

namespace Holoville.HOTween
{
    public enum EaseType { Linear, EaseOutQuad, EaseOutBack, EaseOutElastic }

    public enum LoopType { Restart, Yoyo }

    public enum PathType { Linear, Curved }

    /// <summary>What a tween animates and how. One TweenParms may be used for several tweens.</summary>
    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal EaseType easeType = EaseType.EaseOutQuad;
        /// <summary>Elastic amplitude and period (seconds); 0 means the default.</summary>
        internal float amplitude, period;
        /// <summary>How many times the tween plays; -1 is for ever.</summary>
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal string id;
        internal TweenDelegate.TweenCallback onStart, onComplete;

        /// <summary>Animates the named public property or field of the target to this value (or plugin).</summary>
        public TweenParms Prop(string propName, object endValue)
        {
            props.Add(new KeyValuePair<string, object>(propName, endValue));
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            this.easeType = easeType;
            return this;
        }

        public TweenParms Ease(EaseType easeType, float amplitude, float period)
        {
            this.easeType = easeType;
            this.amplitude = amplitude;
            this.period = period;
            return this;
        }

        public TweenParms Loops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public TweenParms Id(string id)
        {
            this.id = id;
            return this;
        }

        public TweenParms OnStart(TweenDelegate.TweenCallback callback)
        {
            onStart = callback;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback callback)
        {
            onComplete = callback;
            return this;
        }
    }

    public class SequenceParms
    {
        internal string id;
        internal TweenDelegate.TweenCallback onStart, onComplete;

        public SequenceParms Id(string id)
        {
            this.id = id;
            return this;
        }

        public SequenceParms OnStart(TweenDelegate.TweenCallback callback)
        {
            onStart = callback;
            return this;
        }

        public SequenceParms OnComplete(TweenDelegate.TweenCallback callback)
        {
            onComplete = callback;
            return this;
        }
    }
}
