/// <summary>
/// A barrier card: it shows the barrier icon and is collected like any other card; removing it
/// frees the cards beneath.
/// </summary>
public class BarrierCardAbility : BaseCardAbility
{
	public BarrierCardAbility(Card _card)
	{
		_card.SetAbilityImage("card_barrier");
	}
}
