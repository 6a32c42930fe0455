using Holoville.HOTween;
using UnityEngine;

/// <summary>Shows a button popping in from nothing, or hides it at once.</summary>
public class ButtonShowupAnimation : MonoBehaviour
{
	public void Show(bool show)
	{
		if (show == gameObject.activeSelf)
			return;

		gameObject.SetActive(show);
		if (!show)
			return;

		transform.localScale = Vector3.zero;
		HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
	}
}
