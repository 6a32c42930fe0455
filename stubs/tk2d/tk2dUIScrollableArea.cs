// Stand-in for 2D Toolkit's scrollable area (tk2dUIScrollableArea): a scroll position from 0 to 1
// over content of a given length; it moves nothing itself. The mouse wheel scrolls it while the
// pointer rests on it (down, negative, towards the end; N is that share of the whole).
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    /// <summary>The object the scrolled content is put under.</summary>
    public GameObject contentContainer;

    float scrollValue;
    float contentLength;
    float visibleAreaLength;
    bool pointerOver;

    /// <summary>Raised when Value changes through its setter.</summary>
    public event Action<tk2dUIScrollableArea> OnScroll;

    /// <summary>The scroll position, from 0 (start) to 1 (end).</summary>
    public float Value
    {
        get => scrollValue;
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == scrollValue) return;
            scrollValue = v;
            OnScroll?.Invoke(this);
        }
    }

    public float ContentLength { get => contentLength; set => contentLength = value; }
    public float VisibleAreaLength { get => visibleAreaLength; set => visibleAreaLength = value; }

    void OnMouseEnter() => pointerOver = true;
    void OnMouseExit() => pointerOver = false;

    void Update()
    {
        float wheel = Input.GetAxis("Mouse ScrollWheel");
        if (pointerOver && wheel != 0) Value -= wheel;
    }

    /// <summary>Sets Value (clamped to 0..1) without raising OnScroll.</summary>
    public void SetScrollPercentWithoutEvent(float percent)
    {
        scrollValue = Mathf.Clamp01(percent);
    }
}
