/// <summary>
/// A plain card: taking it off the board frees the cards below it; those left with no top card
/// turn face up.
/// </summary>
public class BaseCardAbility : ICardAbility
{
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
