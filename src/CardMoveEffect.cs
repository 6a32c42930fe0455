using System;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// The effect of a bubble card swapping faces with another card: while both cards are hidden, their
/// two faces cross over to each other's place; then the callback runs and the effect returns to
/// the pool.
/// </summary>
public class CardMoveEffect : BMRecycler
{
	[SerializeField]
	private tk2dSprite		face1;		//첫번째 카드 얼굴

	[SerializeField]
	private tk2dSprite		face2;		//두번째 카드 얼굴

	private Card card1;
	private Card card2;

	public void SetCard(Card from, Card to)
	{
		card1 = from;
		card2 = to;
		SetFace(face1, card1);
		SetFace(face2, card2);
	}

	private void SetFace(tk2dSprite face, Card card)
	{
		// A face-down card crosses over face down.
		face.SetSprite(card.IsVisible ? string.Format("{0}{1}", card.CardNumber, card.CardShape) : "card_back");
		face.transform.position = new Vector3(card.myTransform.position.x, card.myTransform.position.y, card.myTransform.position.z - 10f);
		face.transform.localScale = card.myTransform.lossyScale;
	}

	public void PlayAnimation(Action onComplete)
	{
		float time = 0.5f;
		Sequence sequence = new Sequence(new SequenceParms().OnComplete(() =>
		{
			if (onComplete != null)
				onComplete();
			BMPool.Abandon(gameObject);
		}));
		sequence.Insert(0f, HOTween.To(face1.transform, time, new TweenParms().Prop("position", face2.transform.position)));
		sequence.Insert(0f, HOTween.To(face2.transform, time, new TweenParms().Prop("position", face1.transform.position)));
		sequence.Play();
	}
}
