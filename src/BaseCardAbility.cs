/// <summary>A plain card.</summary>
public class BaseCardAbility : ICardAbility
{
}
