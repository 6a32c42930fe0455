// Stand-in for the HOTween tween library: the plugins the game passes to TweenParms.Prop, a move
// along a path of points (PlugVector3Path) and a rotation by Euler angles (PlugQuaternion).
using UnityEngine;

namespace Holoville.HOTween
{
    /// <summary>Moves a Vector3 from its value at the start through each point of the path in turn.</summary>
    public class PlugVector3Path
    {
        internal readonly Vector3[] points;
        internal readonly bool isRelative;
        internal readonly PathType pathType;

        public PlugVector3Path(Vector3[] path, bool isRelative, PathType pathType)
        {
            points = (Vector3[])path.Clone();
            this.isRelative = isRelative;
            this.pathType = pathType;
        }
    }
}

namespace Holoville.HOTween.Plugins
{
    /// <summary>
    /// Turns a Quaternion (or Euler Vector3) to these Euler angles. Each angle takes the shorter way
    /// round unless Beyond360 is set, when the angles are gone through as given (360 is a full turn).
    /// </summary>
    public class PlugQuaternion
    {
        internal readonly Vector3 endEuler;
        internal readonly bool isRelative;
        internal bool beyond360;

        public PlugQuaternion(Vector3 endEuler, bool isRelative)
        {
            this.endEuler = endEuler;
            this.isRelative = isRelative;
        }

        public PlugQuaternion Beyond360()
        {
            beyond360 = true;
            return this;
        }
    }
}

namespace Holoville.HOTween.Plugins.Core
{
    /// <summary>Only here so that the namespace, which a game file imports, exists.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
