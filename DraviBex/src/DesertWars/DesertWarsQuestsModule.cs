/*
 * Pays out quest rewards: the revenue id in a quest's def selects a chest reward def, whose
 * amount, doubled on request, goes to ingame money, real money or a token count. It also sets the
 * starting completed count for one quest from the player's level.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.Modules;
using UnityDI;

namespace DesertWars
{
	public class DesertWarsQuestsModule : QuestModule
	{
		[Dependency] protected MoneyModule _moneyModule;
		[Dependency] protected ExperienceModule _experienceModule;

		protected override void GiveRevenue(S.QuestState questState, bool doubleRevenue, DateTime dateTime)
		{
			var revenueTag = _questDefsDictionary[questState.Id].RevenueId;
			var chestDef = _chestsRewardDefs.FirstOrDefault(q => q.Id == revenueTag);
			if (chestDef == null)
			{
				throw new Exception("Can't find revenue with id " + _questDefsDictionary[questState.Id].RevenueId +
				                    " specified in quest def with id " + questState.Id);
			}

			AddRevenue(chestDef, doubleRevenue);
		}

		private void AddRevenue(ChestsRewardDef revenue, bool doubleRevenue)
		{
			// A doubled reward of 5 pays 10; an item type other than the three cases below grants
			// nothing and raises no error.
			var amount = doubleRevenue ? revenue.Amount * 2 : revenue.Amount;
			switch (revenue.ItemType)
			{
				case "ingame":
					_moneyModule.AddIngame(amount);
					break;

				case "real":
					_moneyModule.AddReal(amount);
					break;

				case "tokens":
					_moneyModule.AddTokens(revenue.ItemId, amount);
					break;
			}
		}

		protected override int GetInitialCompleted(string questId)
		{
			// At level 1 this gives 0 and each later level adds one, which matches the single
			// increment ExperienceModule makes per level gained.
			if (questId == "tutorial_quest_4")
				return _experienceModule.Level - 1;

			return 0;
		}
	}
}
