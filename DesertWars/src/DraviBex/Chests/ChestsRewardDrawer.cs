using DraviBex.SharedLogic.Modules;
using UnityEngine;

namespace DraviBex.Chests
{
	/// <summary>Draws one chest reward; each game says how.</summary>
	public abstract class ChestsRewardDrawer : MonoBehaviour
	{
		public abstract void Draw(ChestsRewardDef chestsRewardDef);
	}
}
