namespace DraviBex.UI.Loot
{
	/// <summary>What a game supplies to the loot UI.</summary>
	public interface IChestsConcreteGameInterface
	{
	}
}
