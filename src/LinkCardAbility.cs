/*
 * Ability shared by a pair of linked cards. UpdateCard works out which of the card and its
 * linkCard is LINK1 and which is LINK2, and stores them in fields. UpdateCardAfterAnimation and
 * Animation read those fields, so UpdateCard must run first. On removal, both cards are taken off
 * the cards beneath them, and quest progress is recorded. The animation then throws LINK2 at LINK1
 * under a scene lock.
 */
using UnityEngine;
using System.Collections;
using Enums;
using SPT;

public class LinkCardAbility : ICardAbility
{
	
	Card link1;
	Card link2;

	public LinkCardAbility(Card card, int cardAbility)
	{
        if(cardAbility == (int)Card.CARD_ABILITY.LINK1)
            card.SetAbilityImage("card_link1");
        else if(cardAbility == (int)Card.CARD_ABILITY.LINK2)
            card.SetAbilityImage("card_link2");
    }

	public override void UpdateCard(Card _card)
	{
        BMSoundHelper.Play("crab_remove", false);

        // This expects the pair to be one LINK1 card and one LINK2 card. Each field takes _card
        // when its ability matches, and the partner otherwise.
        link1 = (_card.CardAbility == (int)Card.CARD_ABILITY.LINK1 ? _card : _card.linkCard);
        link2 = (_card.CardAbility == (int)Card.CARD_ABILITY.LINK2 ? _card : _card.linkCard);

        // Cards freed under link2 join willbeVisibleCards at once. Cards freed under link1 are
        // only flagged with SetWillVisible here and are added after the animation.
        for (int i = 0; i < link2.GetBottomCardCount(); i++)
        {
            link2.GetBottomCard(i).RemoveTopCard(link2);
            if (link2.GetBottomCard(i).GetTopCardCount () <= 0)
                SingletonMonoBehaviour<CardHandler>.Instance.willbeVisibleCards.Add(link2.GetBottomCard(i));
        }
        SingletonMonoBehaviour<CardHandler>.Instance.ChangeChanceCard();

        for (int i = 0; i < link1.GetBottomCardCount(); i++)
		{
			link1.GetBottomCard(i).RemoveTopCard(link1);
			if (link1.GetBottomCard(i).GetTopCardCount() <= 0)
				link1.GetBottomCard(i).SetWillVisible(true);
		}

        Singleton<QuestManager>.Instance.UpdateRemoveFishnCrabCardQuest(1);
        GooglePlayPopupHandler.ReportRemoveFishnCrabCardQuest();
    }

	public override void UpdateCardAfterAnimation(Card _card)
	{
        // Only link1's bottom cards that are visible by now are added, and then the chance card is
        // recalculated again.
        for (int i = 0; i < link1.GetBottomCardCount(); i++)
        {
            if (link1.GetBottomCard(i).IsVisible)
                SingletonMonoBehaviour<CardHandler>.Instance.willbeVisibleCards.Add(link1.GetBottomCard(i));
        }
        SingletonMonoBehaviour<CardHandler>.Instance.ChangeChanceCard();
    }

    public override void Animation(Card _card, Vector3 _targetPos, Vector3 _targetScale, System.Action _OnStart, System.Action _OnComplete)
    {
        Scene.Lock();
        // The given target position, scale and _OnStart are not used. link2 strikes at link1's
        // world position, and link1 is the card whose ability effect the strike triggers.
        base.Animation(link2, link1.myTransform.position, link1, delegate {
            UpdateCardAfterAnimation(link1);

            if (_OnComplete != null)
                _OnComplete.Invoke();

            // Unlocking inside the completion keeps the scene locked for the whole strike.
            Scene.Unlock();
        });
    }

    public override void ShowAnimation(Card _card)
    {
		TaskManager.StartCoroutine(CoParticle(_card));
    }

	/// <summary>
	/// Shows the pooled "CutNet" effect over the card and hides its net image, then returns the
	/// effect to the pool after 0.5 s.
	/// </summary>
	IEnumerator CoParticle(Card _card)
	{
		GameObject pang = BMPool.GetItem("CutNet");

		pang.transform.position = _card.transform.position;
		pang.transform.localScale = _card.transform.lossyScale;
		_card.ImgNet.SetActive(false);
		yield return new WaitForSeconds(0.5f);

		BMPool.Abandon(pang);
	} 
}
