using System;
using UnityEngine;
using Holoville.HOTween;

/// <summary>One row of the pack list.</summary>
public class PackageWidget : BMRecycler
{
	public static event Action<int> OnClickEvent;

	public Transform myTransform { get { return transform; } }

	public void SetInfo(int index, Data.Pack pack)
	{
	}

	public void SetSelect(bool selected)
	{
	}

	public void SetComingsoon()
	{
	}

	public Tweener UnlockAnimation()
	{
		return HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", Vector3.one));
	}
}
