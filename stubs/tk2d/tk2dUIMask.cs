// Stand-in for 2D Toolkit's UI mask (tk2dUIMask): keeps its size; Build has nothing to build.
using UnityEngine;

public class tk2dUIMask : MonoBehaviour
{
    Vector2 maskSize = Vector2.one;

    public Vector2 size { get => maskSize; set => maskSize = value; }

    /// <summary>Rebuilds the mask at its size: nothing is drawn here, so nothing to do.</summary>
    public void Build()
    {
    }
}
