/// <summary>
/// An interface with one parameterless method, DoDataExchange, that returns nothing.
/// </summary>
public interface IHandlerBase
{
	void DoDataExchange();
}
