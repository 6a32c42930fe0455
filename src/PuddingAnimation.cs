using UnityEngine;

/// <summary>A wobbling scale that draws the eye to a button while enabled.</summary>
public class PuddingAnimation : MonoBehaviour
{
}
