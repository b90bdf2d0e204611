/*
 * Drives the quest screen through PlayerSession and checks both the "screen" dump text and the
 * quest and money modules. Battle results are fed straight into the shared-logic battle results
 * module as Actions placed between typed lines, so progress changes without playing a battle.
 * Alpha tells which tab is shown by reading a page's CanvasGroup alpha. Each test opens its own
 * session, so each one starts from an empty profile in its own temp folder.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using UnityDI;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace DesertWars.Tests
{
	public class QuestsTests
	{
		/// <summary>
		/// Path of a combat-missions quest card as it appears in the dump. Every card on the page
		/// has this same "(Clone)" path, so Contains matches whichever card carries the field and
		/// value.
		/// </summary>
		private const string Page = "QuestScreen/CombatMissionsPage/Content/QuestPageItem(Clone)/";

		/// <summary>
		/// Resolved again on each access. Run puts a new container in place, so a read after Run
		/// sees the modules of the last run.
		/// </summary>
		private static QuestModule Quests => ContainerHolder.Container.Resolve<QuestModule>();
		private static MoneyModule Money => ContainerHolder.Container.Resolve<MoneyModule>();

		// A battle as the battle's end would register it.
		private static Action Battle(int destroyed, int collected, bool victory) => () =>
			SharedLogicCommand.BattleResultsModule.RegisterResult(new S.BattleResult { Destroyed = destroyed, Collected = collected, Victory = victory }, false);

		/// <summary>
		/// An alpha of 1 means the page is shown and 0 means it is hidden. A path that finds no
		/// object throws here instead of returning a value.
		/// </summary>
		private static float Alpha(string page) => GameObject.Find("Game/_gui/QuestScreen/" + page).GetComponent<CanvasGroup>().alpha;

		[Fact]
		public void QuestScreenOpensOnCombatMissionsAndShowsCareerGoalsOnTheSecondTab()
		{
			using (var player = new PlayerSession())
			{
				// The -1 starting values make the first assertion fail if the Action never ran.
				float combat = -1, career = -1;
				// The Action runs when the game asks for the line after "screen". It therefore
				// reads the tabs after the quest screen opens and before the career tab is
				// pressed.
				var output = player.Run("press MainMenuScreen.OpenQuests", "screen",
					(Action)(() => { combat = Alpha("CombatMissionsPage"); career = Alpha("CareerGoalsPage"); }),
					"press QuestScreen.ShowCareerGoals");

				Assert.Equal((1f, 0f), (combat, career));
				// These reads happen after Run returns, so they see the state left by the last
				// line.
				Assert.Equal((0f, 1f), (Alpha("CombatMissionsPage"), Alpha("CareerGoalsPage")));
				Assert.Contains(Page + "_description: Destroy 5 enemies", output);
				Assert.Contains(Page + "_progress: 0/5", output);
				Assert.Contains("QuestScreen/CareerGoalsPage/Content/QuestPageItem(Clone)/_description: Upgrade a car", output);
				// The career page must not hold any combat mission.
				Assert.DoesNotContain("CareerGoalsPage/Content/QuestPageItem(Clone)/_description: Destroy", output);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void BattleResultRaisesTheKillsCubesAndVictoriesQuests()
		{
			using (var player = new PlayerSession())
			{
				// The battle is registered while the quest screen is open, and "wait 0.1" lets the
				// cards refresh before the dump. Here 3 kills show 3/5, 4 cubes show 4/10 and 1
				// victory shows 1/2.
				var output = player.Run("press MainMenuScreen.OpenQuests", Battle(3, 4, true), "wait 0.1", "screen");

				Assert.Contains(Page + "_progress: 3/5", output);
				Assert.Contains(Page + "_progress: 4/10", output);
				Assert.Contains(Page + "_progress: 1/2", output);
			}
		}

		[Fact]
		public void ClaimingACompletedQuestShowsTheRewardAndPaysIt()
		{
			using (var player = new PlayerSession())
			{
				var before = 0;
				// before is read after the battle, so the only later change in money is the claim.
				// The 40 kills finish the first kills level.
				var output = player.Run(Battle(40, 0, false), (Action)(() => before = Money.Ingame),
					"press MainMenuScreen.OpenQuests", "screen", "tap _getRevenueButton", "screen");

				// Progress stops at the amount, and the next level starts from zero.
				Assert.Contains(Page + "_progress: 5/5", output);
				Assert.Contains("QuestRewardPopupScreen/_amount: 50", output);
				// The claim pays exactly the 50 shown in the popup.
				Assert.Equal(before + 50, Money.Ingame);
				Assert.Contains(Page + "_description: Destroy 15 enemies", output);
				Assert.Contains(Page + "_progress: 0/15", output);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void DoubleRewardIsPaidOnlyAfterAFinishedAd()
		{
			using (var player = new PlayerSession())
			{
				var before = 0;
				var unpaid = 0;
				// The first tap comes with no ad ready and the second with an ad that is ready but
				// not finished. unpaid is taken before the third tap, which has a finished show
				// queued.
				var output = player.Run(Battle(5, 0, false), (Action)(() => before = Money.Ingame),
					"press MainMenuScreen.OpenQuests", "tap _getRevenueX2Button",
					(Action)(() => TestAds.MakeReady("rewardedVideo")), "tap _getRevenueX2Button",
					(Action)(() => { unpaid = Money.Ingame; TestAds.MakeReady("rewardedVideo"); TestAds.FinishNextShow(); }),
					"tap _getRevenueX2Button", "screen");

				// Neither unfinished attempt paid anything. The finished one paid 100, twice the
				// 50 reward.
				Assert.Equal(before, unpaid);
				Assert.Equal(before + 100, Money.Ingame);
				Assert.Contains("QuestRewardPopupScreen/_amount: 100", output);
			}
		}

		[Fact]
		public void RerollPutsANewQuestInPlaceAndIsRefusedWithTheTimeLeftOnceSpent()
		{
			using (var player = new PlayerSession())
			{
				// The first reroll tap replaces a quest. The second one is refused with a message
				// box giving the wait in m:ss.
				var output = player.Run("press MainMenuScreen.OpenQuests", "tap _rerollButton", "tap _rerollButton", "screen");

				// Tutorial quests are left out so that only the three regular quests are counted.
				var regular = Quests.QuestStates().Select(q => q.Id).Where(id => !id.StartsWith("tutorial")).ToList();
				Assert.Equal(3, regular.Count);
				Assert.DoesNotContain("kills_quest_1", regular);
				Assert.Matches(@"GenericMessageBoxScreen/_description: Next new quest in \d+:\d\d\.", output);
				// The two untouched starting quests are still present next to the new one.
				Assert.Equal(2, regular.Count(id => id == "cubes_quest_1" || id == "victories_quest_1"));
			}
		}

		[Fact]
		public void CompletedQuestIsNotRerolled()
		{
			using (var player = new PlayerSession())
			{
				// The 5 kills complete kills_quest_1 before the reroll tap.
				player.Run(Battle(5, 0, false), "press MainMenuScreen.OpenQuests", "tap _rerollButton");

				var ids = Quests.QuestStates().Select(q => q.Id).ToList();
				Assert.Contains("kills_quest_1", ids);
				// The reroll replaced another quest, here cubes_quest_1, and kept the completed
				// one.
				Assert.DoesNotContain("cubes_quest_1", ids);
			}
		}
	}
}
