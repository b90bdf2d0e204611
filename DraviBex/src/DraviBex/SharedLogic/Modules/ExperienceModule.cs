/*
 * Tracks player experience and derives level, level-up progress and a match tier from it.
 * OnInjected copies each Experience def's threshold into a table in list order, and every level
 * query scans that table, so it must run before Level is read. AddExperience raises the total and,
 * for each level crossed, pays real money, advances tutorial_quest_4, unlocks lockers set for that
 * level and schedules OnLevelUp. Tier mixes the active car's and weapon's upgrade levels and
 * rarities with the current loss streak.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using DraviBex.SharedLogicBase;
using DraviBex.Serialization;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	/// <summary>
	/// One row of the Experience sheet; only Experience, the total needed for the row's level,
	/// feeds the level table.
	/// </summary>
	[Serializable]
	public class ExperienceDef
	{
		public string Id;
		public int Level;
		public int Experience;
		public int Tier;
	}

	public class ExperienceModule : SharedLogicModule<ExperienceModuleState>, IDependent
	{
		[GooglePageRef("Lockers"), Dependency]
		private List<LockerDef> _lockerDefs;

		[GooglePageRef("Experience"), Dependency]
		private List<ExperienceDef> _experienceDefs;

		[Dependency]
		private Dictionary<string, CarDef> _carDefDict;

		[Dependency]
		private MoneyModule _moneyModule;

		[Dependency]
		private LockerModule _lockerModule;

		[Dependency]
		private QuestModule _questModule;

		[Dependency]
		private CarsModule _carsModule;

		[Dependency]
		private Definitions _definitions;

		public const int LevelUpRevenueSetting = 1;
		/// <summary>
		/// Index i holds the experience threshold of the def at position i, so the thresholds are
		/// expected in rising order.
		/// </summary>
		private readonly List<int> _expToLevelTable = new List<int>();

		public ScheduledAction OnExperienceChanged;
		public ScheduledAction<DateTime> OnLevelUp;

		public ExperienceModule()
		{
			OnExperienceChanged = new ScheduledAction(ScheduledActionCaller);
			OnLevelUp = new ScheduledAction<DateTime>(ScheduledActionCaller);
		}

		public void OnInjected()
		{
			foreach (var def in _experienceDefs)
				_expToLevelTable.Add(def.Experience);
		}

		public int Exp { get{ return State.Experience; } }
		/// <summary>
		/// Level is read before the change so every level crossed by one call is rewarded.
		/// </summary>
		internal void AddExperience(int delta)
		{
		    int levelBefore = Level;
			// Negative deltas count as zero, so experience never drops through this path.
			delta = LordaraMathf.Max(0, delta);

			State.Experience = Exp + delta;
			OnExperienceChanged.Schedule();

		    // Going from level 2 to 4 runs the loop for 3 and 4: two real money, two quest
		    // increments and two OnLevelUp events.
		    if (levelBefore < Level)
		    {
		        var gainedLevel = levelBefore + 1;
                //If we gained more than 1 level, give revenue for all of them
		        while (gainedLevel <= Level)
		        {
                    _moneyModule.AddReal(LevelUpRevenueSetting);
                    _questModule.IncrementQuestById("tutorial_quest_4", 1);

                    foreach (var lockerDef in _lockerDefs)
                    {
                        if (lockerDef.Level != gainedLevel) continue;

                        _lockerModule.Unlock(lockerDef.Id);
                    }

		            OnLevelUp.Schedule(CommandTimestamp);
		            ++gainedLevel;
		        }
		    }
		}

		/// <summary>
		/// Upper bounds per tier; the int.MaxValue entry makes sure any sum finds a tier.
		/// </summary>
		static readonly int[] TierLevels = { 2, 3, 5, 8, 12, 15, int.MaxValue };

		internal void IncrementVictories()
		{
			State.MatchesWon += 1;
			State.LoseStreak = 0;
		}

		internal void IncrementLosses()
		{
			State.LoseStreak += 1;
		}

		/// <summary>
		/// Recomputed from the table on each read, not stored.
		/// </summary>
		public int Level { get { return GetLevelByExp(Exp); } }

		float GetRarityCoeff(int rarity)
		{
			if (rarity == 0) return 0;
			if (rarity == 1) return 1;
			if (rarity == 2) return 2;
			return 3;
		}

		public int Tier
		{
			get
			{
				var carRarity = _carDefDict[_carsModule.ActiveCarId].Rarity;
				var weaponRarity = _carsModule.CurrentMainWeapon.Rarity;
				// Car upgrade 3 with rarity 1 plus weapon upgrade 2 with rarity 2 gives 3+1+2+2 =
				// 8, the first bound at index 3, so tier 3 before the loss-streak penalty.
				var level = _carsModule.CurrentCarUpgrade.Level + GetRarityCoeff(carRarity) + 
				            _carsModule.CurrentWeaponUpgrade.Level + GetRarityCoeff(weaponRarity);
				var result = 0;
				for (var i = 0; i < TierLevels.Length; ++i)
				{
					if (level <= TierLevels[i])
					{
						result = i;
						break;
					}
				}

				// Each full three losses in a row lowers the tier by one: a streak of 7 takes off
				// 2. A win resets the streak.
				result -= State.LoseStreak/3;
				
				return result < 0 ? 0 : result;
			}
		}

		public float LevelUpProgress { get { return LevelUpProgressWithPrize(0); } }

		public int MatchesWon { get { return State.MatchesWon; } }

		/// <summary>
		/// True until the second win.
		/// </summary>
		public bool IsNoob { get { return State.MatchesWon < 2; } }

		public float LevelUpProgressWithPrize(int prizeExpAmount)
		{
			// At the last level both thresholds are the same and the bar stays full.
			return NextLevelExp == CurrentLevelExp ? 1f : (Exp + prizeExpAmount - CurrentLevelExp) / (float)(NextLevelExp - CurrentLevelExp);
		}

		public override string ToString()
		{
			return string.Format("Exp: {0} Level: {1} LevelUpProgress: {2}", Exp, Level, LevelUpProgress);
		}

		private int CurrentLevelExp
		{
			get { return GetExpByLevel(Level); }
		}

		public int NextLevelExp
		{
			get { return GetExpByLevel(Level + 1); }
		}

		private int GetExpByLevel(int level)
		{
			// Level L reads entry L-1, clamped to the table, so asking past the last level returns
			// the last threshold.
			return _expToLevelTable[LordaraMathf.Clamp(level - 1, 0, _expToLevelTable.Count - 1)];
		}
		/// <summary>
		/// With thresholds 0, 100, 300: exp 150 first falls under 300 at index 2, giving level 2;
		/// exp 300 or more passes every entry and gives 3, the count.
		/// </summary>
		public int GetLevelByExp(int exp)
		{
			for (int i = 0; i < _expToLevelTable.Count; ++i)
				if (exp < _expToLevelTable[i])
					return i;

			return _expToLevelTable.Count;
		}

		//================== Commands ========================\\

		[SharedCommand]
		internal void DebugSetLevel(int level)
		{
			if(!SharedLogicSettings.IsDebug)
				return;

			// Going down writes the level's own threshold directly, with no events or rewards.
			if (level < Level)
			{
				State.Experience = _experienceDefs[level - 1].Experience;
			}
			else
			{
				// Going up adds just enough to land one below the next level's threshold, so the
				// player reaches the top of the requested level and AddExperience grants the
				// rewards for every level crossed.
				AddExperience(_experienceDefs[level].Experience - State.Experience - 1);
			}
		}
	}
}

namespace S
{
    [MessagePackObject(false)]
    public class ExperienceModule_DebugSetLevel
    {
        [Key(1)]
        public int level { get; set; }
    }
}
