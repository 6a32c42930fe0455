/// <summary>
/// A barrier card: it shows the barrier icon and is collected like any other card; removing it
/// frees the cards beneath.
/// </summary>
public class BarrierCardAbility : ICardAbility
{
	private Card card;

	public BarrierCardAbility(Card _card)
	{
		card = _card;
		card.SetAbilityImage("card_barrier");
	}

	public override void UpdateCard(Card _card)
	{
		for (int i = 0; i < _card.GetBottomCardCount(); i++)
		{
			_card.GetBottomCard(i).RemoveTopCard(_card);
			if (_card.GetBottomCard(i).GetTopCardCount() <= 0)
				SingletonMonoBehaviour<CardHandler>.Instance.willbeVisibleCards.Add(_card.GetBottomCard(i));
		}
		SingletonMonoBehaviour<CardHandler>.Instance.ChangeChanceCard();
	}
}
