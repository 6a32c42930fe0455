// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite): they remember
// the sprite name, colour and scale they are given and draw nothing; their MeshRenderer gives them
// bounds.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
    string spriteName;
    Color spriteColor = Color.white;
    Vector3 spriteScale = Vector3.one;

    /// <summary>The name last given to SetSprite; null before any.</summary>
    public string CurrentSpriteName => spriteName;

    public Color color { get => spriteColor; set => spriteColor = value; }
    public Vector3 scale { get => spriteScale; set => spriteScale = value; }

    public void SetSprite(string name)
    {
        spriteName = name;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
}
