/// <summary>A barrier card.</summary>
public class BarrierCardAbility : ICardAbility
{
	private Card card;

	public BarrierCardAbility(Card _card)
	{
		card = _card;
	}
}
