using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	/// <summary>
	/// Weekly quests come in groups (QuestGroupIndex); each week, counted from Monday, gives the
	/// next group in turn.
	/// </summary>
	public class QuestEventsModule : SharedLogicModule<QuestEventsState>
	{
		[GooglePageRef("Quests")]
		[Dependency]
		private List<QuestDef> _questDefs;

		[Dependency]
		private QuestModule _questModule;

		/// <summary>
		/// Weeks since 1 January 0001, which was a Monday.
		/// </summary>
		public static int GetWeekIndex(DateTime time) => (int)((time - DateTime.MinValue).TotalDays / 7);

		//================== Commands ========================\\

		[SharedCommand]
		internal void UpdateEvent()
		{
			var weekIndex = GetWeekIndex(CommandTimestamp);
			if (weekIndex != State.WeekIndex)
			{
				State.WeekIndex = weekIndex;
				var weeklyDefs = _questDefs.Where(q => q.QuestClass == S.QuestClass.Weekly).ToList();
				var groups = weeklyDefs.Select(q => q.QuestGroupIndex).Distinct().OrderBy(g => g).ToList();
				var group = groups.Count == 0 ? 0 : groups[weekIndex % groups.Count];
				_questModule.ReplaceQuestsOfClass(S.QuestClass.Weekly, weeklyDefs.Where(q => q.QuestGroupIndex == group));
			}

			_questModule.OnTimeUpdated.Schedule();
		}
	}
}
