/*
 * Barrier card that takes several hits before losing its barrier. IsRemoveCard answers false. Each
 * ShowAnimation call takes one from barrierCount and redraws the barrier image. When
 * UpdateCardAfterAnimation sees the count at zero or below, the card gets the base ability. Quest
 * progress is then recorded for barriers that started at 2 or 3. Instead of moving this card,
 * Animation sends a pooled copy of a deck card at it.
 */
using UnityEngine;
using System.Collections;
using Enums;
using SPT;

public class MultiBarrierCardAbility : ICardAbility
{
	private int barrierCount;
    private int originalBarrierCount;
	private Card card;

	public MultiBarrierCardAbility(Card _card, int _barrierCount)
	{
		card = _card;
        barrierCount = _barrierCount;
        originalBarrierCount = _barrierCount;
		card.UpdateMultiBarrierImage(barrierCount);
    }

    public override void Animation(Card _card, Vector3 _targetPos, Vector3 _targetScale, System.Action _OnStart, System.Action _OnComplete)
    {
        Card copyCard = null;

        // The copy's source is chosen in order. First comes the newest card in moveToDeckList,
        // whose own animation is completed at once. Next, a joker current deck is copied without
        // number or shape. Otherwise the current deck card is copied with its number and shape.
        if (SingletonMonoBehaviour<DeckHandler>.Instance.moveToDeckList.Count > 0)
        {
            Card toDeckCard = SingletonMonoBehaviour<DeckHandler>.Instance.moveToDeckList[SingletonMonoBehaviour<DeckHandler>.Instance.moveToDeckList.Count - 1];
            copyCard = SingletonMonoBehaviour<CardHandler>.Instance.CopyToEmptyCard(toDeckCard.transform.position, toDeckCard.transform.localEulerAngles, toDeckCard.CardNumber, toDeckCard.CardShape);
            toDeckCard.CompleteAnimation();
        }
        else if (SingletonMonoBehaviour<DeckHandler>.Instance.CurrentDeck.IsJoker)
            copyCard = SingletonMonoBehaviour<CardHandler>.Instance.CopyToEmptyCard(SingletonMonoBehaviour<DeckHandler>.Instance.CurrentDeck.transform.position,
                SingletonMonoBehaviour<DeckHandler>.Instance.CurrentDeck.transform.localEulerAngles);
        else
            copyCard = SingletonMonoBehaviour<CardHandler>.Instance.CopyToEmptyCard(SingletonMonoBehaviour<DeckHandler>.Instance.CurrentDeck.transform.position,
            SingletonMonoBehaviour<DeckHandler>.Instance.CurrentDeck.transform.localEulerAngles, SingletonMonoBehaviour<DeckHandler>.Instance.CurrentDeck.CardNumber
            , SingletonMonoBehaviour<DeckHandler>.Instance.CurrentDeck.CardShape);

        if (copyCard != null)
        {
            // When the copy's animation finishes, this card runs its after-animation update and
            // the copy goes back to the pool. With no copy, that update runs immediately.
            copyCard.Animation(_card.transform.position, _card,
                delegate {
                    _card.UpdateCardAfterAnimation();
                    BMPool.Abandon(copyCard.gameObject);
                }
            );
        }
        else
            _card.UpdateCardAfterAnimation();

        // The deck re-init and _OnComplete run right away, without waiting for the copy's flight
        // to finish.
        SingletonMonoBehaviour<DeckHandler>.Instance.CurrentDeck.Init(false);

        if (_OnComplete != null)
            _OnComplete.Invoke();
    }

    public override void UpdateCard(Card _card)
    {
        // The card is marked as animating from removal onward. The flag is cleared only in
        // UpdateCardAfterAnimation.
        _card.IsPlayingAnimation = true;
    }

    public override void UpdateCardAfterAnimation(Card _card)
    {
        _card.IsPlayingAnimation = false;

        // For example, a barrier of 2 reaches 0 after two ShowAnimation calls, and the next
        // after-animation update clears it.
        if (barrierCount <= 0)
        {
            _card.SetBaseAbility();
            if (originalBarrierCount == 2)
            {
                Singleton<QuestManager>.Instance.UpdateRemoveMoss2CardQuest(1);
                GooglePlayPopupHandler.ReportRemoveMoss2CardQuest();
            }
            else if (originalBarrierCount == 3)
            {
                Singleton<QuestManager>.Instance.UpdateRemoveMoss3CardQuest(1);
                GooglePlayPopupHandler.ReportRemoveMoss3CardQuest();
            }
        }
    }

    public override void UpdateUseHammerItem()
    {
        // A hammer counts toward the quest for the starting barrier size, however many layers
        // remain. Sizes other than 2 or 3 record nothing.
        if (originalBarrierCount == 2)
        {
            Singleton<QuestManager>.Instance.UpdateRemoveMoss2CardQuest(1);
            GooglePlayPopupHandler.ReportRemoveMoss2CardQuest();
        }
        else if (originalBarrierCount == 3)
        {
            Singleton<QuestManager>.Instance.UpdateRemoveMoss3CardQuest(1);
            GooglePlayPopupHandler.ReportRemoveMoss3CardQuest();
        }
    }

    public override void ShowAnimation(Card _card)
	{
		barrierCount--;
		TaskManager.StartCoroutine(CoParticle(_card));
	}

    public override bool IsRemoveCard()
    {
        return false;
    }

    IEnumerator CoParticle(Card _card)
	{
		GameObject pang = BMPool.GetItem("CutMoss");

		pang.transform.position = _card.transform.position;
		pang.transform.localScale = _card.transform.lossyScale;
		// The image is redrawn with the count already lowered by ShowAnimation.
		card.UpdateMultiBarrierImage(barrierCount);

        yield return new WaitForSeconds(2f);

        BMPool.Abandon(pang);
	}
}
