// Stand-in for the HOTween tween library: one animated property or field of a tween's target,
// read and written by reflection, with the value kinds the game uses (float, Vector3, Color,
// Quaternion) and the two plugins (a path of points, Euler rotation).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween
{
    internal sealed class PropTween
    {
        const int CurveSteps = 16;

        readonly object target;
        readonly PropertyInfo propertyInfo;
        readonly FieldInfo fieldInfo;
        readonly object endValue;
        object from, to;
        Vector3 fromEuler, toEuler;
        Vector3[] pathSamples;
        float[] pathDistances;

        PropTween(object target, PropertyInfo propertyInfo, FieldInfo fieldInfo, object endValue)
        {
            this.target = target;
            this.propertyInfo = propertyInfo;
            this.fieldInfo = fieldInfo;
            this.endValue = endValue;
        }

        /// <summary>The public instance property (readable and writable) or field; null, with a warning, if none.</summary>
        internal static PropTween Create(object target, string name, object endValue)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, flags);
                if (p != null && p.CanRead && p.CanWrite) return new PropTween(target, p, null, endValue);
                var f = t.GetField(name, flags);
                if (f != null) return new PropTween(target, null, f, endValue);
            }
            UnityEngine.Debug.LogWarning("HOTween: " + target.GetType().Name + " has no property or field '" + name + "'");
            return null;
        }

        Type MemberType => propertyInfo != null ? propertyInfo.PropertyType : fieldInfo.FieldType;

        object Get() => propertyInfo != null ? propertyInfo.GetValue(target) : fieldInfo.GetValue(target);

        void Set(object value)
        {
            if (propertyInfo != null) propertyInfo.SetValue(target, value);
            else fieldInfo.SetValue(target, value);
        }

        /// <summary>Takes the current value: the start for To, the end for From.</summary>
        internal void Capture(bool isFrom)
        {
            object current = Get();
            switch (endValue)
            {
                case PlugVector3Path path:
                {
                    var start = (Vector3)current;
                    var points = new List<Vector3> { start };
                    foreach (var p in path.points) points.Add(path.isRelative ? start + p : p);
                    if (isFrom) points.Reverse();
                    BuildPath(points, path.pathType == PathType.Curved);
                    break;
                }
                case PlugQuaternion rotation:
                {
                    Vector3 currentEuler = current is Quaternion q ? q.eulerAngles : (Vector3)current;
                    Vector3 given = rotation.isRelative ? currentEuler + rotation.endEuler : rotation.endEuler;
                    fromEuler = isFrom ? given : currentEuler;
                    toEuler = isFrom ? currentEuler : given;
                    if (!rotation.beyond360) toEuler = fromEuler + Shortest(toEuler - fromEuler);
                    break;
                }
                default:
                {
                    object given = endValue;
                    if (MemberType == typeof(float) && given is IConvertible)
                        given = Convert.ToSingle(given, CultureInfo.InvariantCulture);
                    from = isFrom ? given : current;
                    to = isFrom ? current : given;
                    break;
                }
            }
        }

        /// <summary>Sets the value at this eased fraction (0 start, 1 end; may overshoot).</summary>
        internal void Apply(float t)
        {
            if (pathSamples != null)
            {
                Set(PathPoint(t));
                return;
            }
            if (endValue is PlugQuaternion)
            {
                Vector3 euler = Vector3.LerpUnclamped(fromEuler, toEuler, t);
                Set(MemberType == typeof(Quaternion) ? (object)Quaternion.Euler(euler) : euler);
                return;
            }
            switch (from)
            {
                case float a:
                    Set(a + ((float)to - a) * t);
                    break;
                case Vector3 a:
                    Set(Vector3.LerpUnclamped(a, (Vector3)to, t));
                    break;
                case Color a:
                {
                    var b = (Color)to;
                    Set(new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
                    break;
                }
                default:
                    // A value of any other type, such as int or Vector2, jumps to its end only
                    // when t reaches 1 in this stub, unlike HOTween, whose plugins interpolate
                    // these types.
                    Set(t >= 1f ? to : from);
                    break;
            }
        }

        /// <summary>Each angle brought into -180..180, the shorter way round.</summary>
        static Vector3 Shortest(Vector3 d) => new Vector3(Wrap180(d.x), Wrap180(d.y), Wrap180(d.z));

        static float Wrap180(float a)
        {
            a %= 360f;
            if (a > 180f) a -= 360f;
            else if (a < -180f) a += 360f;
            return a;
        }

        /// <summary>Samples the path (a Catmull-Rom curve through the points when curved) and their distances along it.</summary>
        void BuildPath(List<Vector3> points, bool curved)
        {
            var samples = new List<Vector3> { points[0] };
            for (int i = 0; i + 1 < points.Count; i++)
            {
                if (!curved)
                {
                    samples.Add(points[i + 1]);
                    continue;
                }
                Vector3 p0 = points[Math.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Math.Min(i + 2, points.Count - 1)];
                for (int k = 1; k <= CurveSteps; k++) samples.Add(CatmullRom(p0, p1, p2, p3, k / (float)CurveSteps));
            }
            pathSamples = samples.ToArray();
            pathDistances = new float[pathSamples.Length];
            for (int i = 1; i < pathSamples.Length; i++)
                pathDistances[i] = pathDistances[i - 1] + Vector3.Distance(pathSamples[i - 1], pathSamples[i]);
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        /// <summary>The point at this fraction of the path's length, so the speed along it is even.</summary>
        Vector3 PathPoint(float t)
        {
            int last = pathSamples.Length - 1;
            float total = pathDistances[last];
            if (t >= 1f || total <= 0f) return pathSamples[last];
            if (t <= 0f) return pathSamples[0];
            float d = t * total;
            int i = 1;
            while (i < last && pathDistances[i] < d) i++;
            float span = pathDistances[i] - pathDistances[i - 1];
            float f = span > 0f ? (d - pathDistances[i - 1]) / span : 1f;
            return Vector3.LerpUnclamped(pathSamples[i - 1], pathSamples[i], f);
        }
    }
}
