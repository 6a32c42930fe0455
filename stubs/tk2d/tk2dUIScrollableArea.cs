// Stand-in for 2D Toolkit's scrollable area (tk2dUIScrollableArea): a scroll position from 0 to 1
// over content of a given length. The content container moves up as the list scrolls down (a
// vertical list); the mouse wheel scrolls it while the pointer rests on the area.
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    /// <summary>The object the scrolled content is put under.</summary>
    public GameObject contentContainer;

    float scrollValue;
    float contentLength;
    float visibleAreaLength;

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
            MoveContent();
            OnScroll?.Invoke(this);
        }
    }

    public float ContentLength { get => contentLength; set => contentLength = value; }
    public float VisibleAreaLength { get => visibleAreaLength; set => visibleAreaLength = value; }

    /// <summary>Sets Value (clamped to 0..1) without raising OnScroll.</summary>
    public void SetScrollPercentWithoutEvent(float percent)
    {
        scrollValue = Mathf.Clamp01(percent);
        MoveContent();
    }

    float Range => Mathf.Max(0f, contentLength - visibleAreaLength);

    void MoveContent()
    {
        if (contentContainer == null) return;
        var p = contentContainer.transform.localPosition;
        contentContainer.transform.localPosition = new Vector3(p.x, scrollValue * Range, p.z);
    }

    /// <summary>The wheel, while the pointer rests here: a turn of N moves the content N units (up scrolls back).</summary>
    void OnMouseOver()
    {
        float wheel = Input.GetAxis("Mouse ScrollWheel");
        if (wheel != 0 && Range > 0) Value -= wheel / Range;
    }
}
