using UnityEngine;

/// <summary>The listener that a tk2dUIScrollPage tells of page changes.</summary>
public interface IScrollPage
{
	void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
	void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
}
