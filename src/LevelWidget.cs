using System;
using UnityEngine;
using Holoville.HOTween;

/// <summary>One row of the level list.</summary>
public class LevelWidget : BMRecycler
{
	public static event Action<int> OnClickEvent;

	public void SetInfo(int index, Data.Level level)
	{
	}

	public Tweener StarAnimation(int index, Data.Level level)
	{
		return HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", Vector3.one));
	}
}
