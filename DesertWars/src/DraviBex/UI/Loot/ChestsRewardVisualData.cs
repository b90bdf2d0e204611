using UnityEngine;

namespace DraviBex.UI.Loot
{
	/// <summary>How one chest reward looks in the loot UI.</summary>
	public class ChestsRewardVisualData
	{
		public Sprite Icon;
		public string Name;
		public string Description;
		public string RewardLevelString;
		public Color BackgroundColor = Color.white;
		public int Amount;
	}
}
