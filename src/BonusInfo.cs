using System;
using Holoville.HOTween;
using TMPro;
using UnityEngine;

/// <summary>
/// The coin label over a leftover draw card at level clear: it rises, fades and then calls back
/// (the caller counts its animations down on that call) before going back to the pool.
/// </summary>
public class BonusInfo : BMRecycler
{
	[SerializeField]
	private TextMeshPro text;

	/// <summary>index is the card's place in the payout (1 for the first), coin what it pays.</summary>
	public void SetDeckCoin(int index, int coin)
	{
		// A reused label was faded out last time.
		text.color = Color.white;
		text.text = string.Format("+{0:#,0}", coin);
	}

	public void PlayAnimationDeckCoin(Vector3 position, Action onComplete)
	{
		transform.position = position;

		Vector3 arrivePos = new Vector3(position.x, position.y + 1f, position.z);
		TweenParms parms = new TweenParms().Prop("position", arrivePos).OnComplete(() =>
		{
			if (onComplete != null)
				onComplete();

			BMPool.Abandon(gameObject);
		});
		HOTween.To(transform, 0.8f, parms);

		Color clear = Color.white;
		clear.a = 0f;
		HOTween.To(text, 0.8f, new TweenParms().Prop("color", clear));
	}
}
