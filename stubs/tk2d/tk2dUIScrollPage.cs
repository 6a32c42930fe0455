// Stand-in for 2D Toolkit's paged scroller (tk2dUIScrollPage): a current page among its pages.
// When the page changes it tells its listener, the first component on its own object or up its
// parent chain whose class implements the game's IScrollPage interface, by calling that
// component's OnChangedPage and OnUpdatePage(tk2dUIScrollPage, GameObject page, int pageIndex).
using System;
using System.Linq;
using UnityEngine;

public class tk2dUIScrollPage : MonoBehaviour
{
    /// <summary>The pages, in order.</summary>
    public GameObject[] pages;

    int pageIndex;

    public int PageIndex => pageIndex;
    public int PageCount => pages == null ? 0 : pages.Length;

    /// <summary>Goes to the page (clamped to the pages there are); animate is ignored, as nothing moves.</summary>
    public void ChangePage(int index, bool animate)
    {
        int target = Mathf.Clamp(index, 0, Mathf.Max(0, PageCount - 1));
        if (target == pageIndex) return;
        pageIndex = target;
        var listener = FindListener();
        if (listener == null) return;
        Notify(listener, "OnChangedPage");
        Notify(listener, "OnUpdatePage");
    }

    public void GoToNextPage()
    {
        ChangePage(pageIndex + 1, true);
    }

    public void GoToPrevPage()
    {
        ChangePage(pageIndex - 1, true);
    }

    void Notify(Component listener, string methodName)
    {
        var method = listener.GetType().GetMethod(methodName, new[] { typeof(tk2dUIScrollPage), typeof(GameObject), typeof(int) });
        if (method == null) return;
        var page = pageIndex < PageCount ? pages[pageIndex] : null;
        Engine.Invoke(listener, method, new object[] { this, page, pageIndex });
    }

    Component FindListener()
    {
        for (var t = transform; t != null; t = t.parent)
        {
            var found = t.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetInterface("IScrollPage") != null);
            if (found != null) return found;
        }
        return null;
    }
}
