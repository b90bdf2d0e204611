using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using S;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	/// <summary>
	/// A quest is active while it is in the state and not yet completed; progress stops at its
	/// Amount. Claiming the revenue of a quest with a next level puts that level in its place.
	/// </summary>
	public abstract class QuestModule : SharedLogicModule<QuestModuleState>
	{
		[GooglePageRef("Quests")]
		[Dependency]
		protected List<QuestDef> _questDefs;

		[Dependency]
		protected Dictionary<string, QuestDef> _questDefsDictionary;

		[GooglePageRef("ChestRewards")]
		[Dependency]
		protected List<ChestsRewardDef> _chestsRewardDefs;

		[Dependency]
		private RandomModule _randomModule;

		public const int RerollsPerDay = 1;

		public ScheduledAction OnTimeUpdated;
		public ScheduledAction OnListChanged;
		public ScheduledAction<string, float> OnQuestCompletedIncrement;
		public ScheduledAction<QuestDef> OnQuestCompleted;
		public ScheduledAction<string> OnQuestError;
		public ScheduledAction<TimeSpan> OnRerollFailed;

		protected QuestModule()
		{
			OnTimeUpdated = new ScheduledAction(ScheduledActionCaller);
			OnListChanged = new ScheduledAction(ScheduledActionCaller);
			OnQuestCompletedIncrement = new ScheduledAction<string, float>(ScheduledActionCaller);
			OnQuestCompleted = new ScheduledAction<QuestDef>(ScheduledActionCaller);
			OnQuestError = new ScheduledAction<string>(ScheduledActionCaller);
			OnRerollFailed = new ScheduledAction<TimeSpan>(ScheduledActionCaller);
		}

		/// <summary>
		/// Made after the experience, which gives the initial progress of level quests.
		/// </summary>
		public override int MakeDefaultStatePriority => 3;

		public override void MakeDefaultState()
		{
			base.MakeDefaultState();
			foreach (var questDef in _questDefs.Where(q => q.AddToDefaultState))
				State.Quests.Add(MakeQuestState(questDef.Id));
		}

		protected abstract void GiveRevenue(QuestState questState, bool doubleRevenue, DateTime dateTime);

		protected virtual int GetInitialCompleted(string questId)
		{
			return 0;
		}

		public QuestState[] QuestStates() => State.Quests.ToArray();

		public bool AnyCompletedQuests => State.Quests.Any(q => q.CompleteRegistered && !q.RevenueUsed);

		/// <summary>
		/// Only regular quests can be rerolled, and only while a reroll is left for the day.
		/// </summary>
		public bool HasQuestsToReroll(DateTime time, string questClass) =>
			questClass == QuestClass.Regular && RerollsLeft(time) > 0 &&
			State.Quests.Any(q => !q.CompleteRegistered && _questDefsDictionary[q.Id].QuestClass == questClass);

		/// <summary>
		/// Reports quests of the state that have no def, or whose revenue has no def.
		/// </summary>
		public void CheckQuestErrors()
		{
			foreach (var quest in State.Quests)
			{
				QuestDef questDef;
				if (!_questDefsDictionary.TryGetValue(quest.Id, out questDef))
					OnQuestError.Schedule("Quest def not found: " + quest.Id);
				else if (_chestsRewardDefs.All(r => r.Id != questDef.RevenueId))
					OnQuestError.Schedule("Revenue " + questDef.RevenueId + " not found for quest " + quest.Id);
			}
		}

		int RerollsLeft(DateTime time)
		{
			// The count starts again each day.
			var lastReroll = new DateTime(State.LastQuestRerollTimestamp);
			return lastReroll.Date == time.Date ? RerollsPerDay - State.QuestRerollCounter : RerollsPerDay;
		}

		QuestState MakeQuestState(string questId)
		{
			var questState = new QuestState { Id = questId, Timestamp = CommandTimestamp.Ticks };
			AddProgress(questState, GetInitialCompleted(questId));
			return questState;
		}

		QuestState GetActiveQuest(string questId) =>
			State.Quests.FirstOrDefault(q => q.Id == questId && !q.CompleteRegistered);

		void AddProgress(QuestState questState, int delta)
		{
			var questDef = _questDefsDictionary[questState.Id];
			questState.Completed = LordaraMathf.Clamp(questState.Completed + delta, 0, questDef.Amount);
			OnQuestCompletedIncrement.Schedule(questState.Id, questState.Completed);
			if (questState.Completed < questDef.Amount)
				return;

			questState.CompleteRegistered = true;
			OnQuestCompleted.Schedule(questDef);
		}

		/// <summary>
		/// Puts the given quests in place of those of the class; quests already held keep their
		/// progress.
		/// </summary>
		internal void ReplaceQuestsOfClass(string questClass, IEnumerable<QuestDef> questDefs)
		{
			var ids = questDefs.Select(q => q.Id).ToList();
			State.Quests.RemoveAll(q => _questDefsDictionary[q.Id].QuestClass == questClass && !ids.Contains(q.Id));
			foreach (var id in ids.Where(id => State.Quests.All(q => q.Id != id)))
				State.Quests.Add(MakeQuestState(id));
			OnListChanged.Schedule();
		}

		//================== Commands ========================\\

		[SharedCommand]
		internal void IncrementQuestByTypeSL(string questType, int increment)
		{
			foreach (var quest in State.Quests.Where(q => !q.CompleteRegistered && _questDefsDictionary[q.Id].QuestType == questType).ToList())
				AddProgress(quest, increment);
		}

		/// <summary>
		/// Quests that are not held, or already completed, are ignored.
		/// </summary>
		[SharedCommand]
		internal void IncrementQuestById(string questId, int delta)
		{
			var quest = GetActiveQuest(questId);
			if (quest == null)
				return;

			AddProgress(quest, delta);
		}

		[SharedCommand]
		internal void GiveQuestRevenue(string questId, bool doubleRevenue)
		{
			var index = State.Quests.FindIndex(q => q.Id == questId);
			if (index < 0)
				return;

			var quest = State.Quests[index];
			// Paid once, and only for a completed quest.
			if (!quest.CompleteRegistered || quest.RevenueUsed)
				return;

			GiveRevenue(quest, doubleRevenue, CommandTimestamp);
			quest.RevenueUsed = true;

			var nextQuestId = _questDefsDictionary[questId].NextLevelQuestId;
			if (!string.IsNullOrEmpty(nextQuestId) && _questDefsDictionary.ContainsKey(nextQuestId) &&
			    State.Quests.All(q => q.Id != nextQuestId))
			{
				State.Quests[index] = MakeQuestState(nextQuestId);
			}

			OnListChanged.Schedule();
		}

		/// <summary>
		/// Swaps an uncompleted regular quest for a random regular quest that is not held.
		/// </summary>
		[SharedCommand]
		internal void RerollQuest(string questId)
		{
			var index = State.Quests.FindIndex(q => q.Id == questId && !q.CompleteRegistered);
			if (index < 0 || _questDefsDictionary[questId].QuestClass != QuestClass.Regular)
				return;

			if (RerollsLeft(CommandTimestamp) <= 0)
			{
				OnRerollFailed.Schedule(CommandTimestamp.Date.AddDays(1) - CommandTimestamp);
				return;
			}

			var candidates = _questDefs.Where(q => q.QuestClass == QuestClass.Regular && q.CanBeGivenByRandom &&
			                                       State.Quests.All(s => s.Id != q.Id)).ToList();
			if (candidates.Count == 0)
			{
				OnQuestError.Schedule("No quest to reroll " + questId + " into");
				return;
			}

			var newQuest = candidates[_randomModule.RandomInt(candidates.Count)];
			if (new DateTime(State.LastQuestRerollTimestamp).Date != CommandTimestamp.Date)
				State.QuestRerollCounter = 0;
			State.QuestRerollCounter++;
			State.LastQuestRerollTimestamp = CommandTimestamp.Ticks;
			State.Quests[index] = MakeQuestState(newQuest.Id);
			OnListChanged.Schedule();
		}

		/// <summary>
		/// Counts one watched ad toward the quest.
		/// </summary>
		[SharedCommand]
		internal void QuestWatchAds(string id)
		{
			IncrementQuestById(id, 1);
		}
	}
}
