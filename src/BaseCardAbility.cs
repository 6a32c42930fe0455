/// <summary>
/// A plain card: taking it off the board frees the cards below it; those left with no top card
/// turn face up.
/// </summary>
public class BaseCardAbility : ICardAbility
{
	public override void UpdateCard(Card _card)
	{
		CardHandler cardHandler = SingletonMonoBehaviour<CardHandler>.Instance;
		foreach (Card bottomCard in _card.GetBottomCards())
		{
			bottomCard.RemoveTopCard(_card);
			if (bottomCard.GetTopCardCount() <= 0)
				cardHandler.willbeVisibleCards.Add(bottomCard);
		}
		cardHandler.ChangeChanceCard();
	}
}
