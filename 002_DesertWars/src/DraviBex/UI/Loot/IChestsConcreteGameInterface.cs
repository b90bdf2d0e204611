using DraviBex.SharedLogic.Modules;

namespace DraviBex.UI.Loot
{
	/// <summary>What a game supplies to the loot UI: the look of each chest reward.</summary>
	public interface IChestsConcreteGameInterface
	{
		ChestsRewardVisualData GetRewardVisualData(ChestsRewardDef chestsRewardDef);
	}
}
