/*
 * Collects stars toward a crown chest. Stars stop at 25, and only a full 25 lets TryOpenChest
 * reset the count and grant rewards for the next tag. That tag comes from the king chest order
 * table, walked the same way as the slot chest order: string keys from the stored index, wrapping
 * to 0 with a new lap, and one-time entries served only on lap 0. Rewards are rolled and granted
 * by DesertWarsChestModule.
 */
using System.Collections.Generic;
using MessagePack;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using S;
using UnityDI;

namespace DraviBex.SharedLogic.Modules {
    public class KingChestModule : SharedLogicModule<KingChestState>{
		public const string ChestTag = "chest_crown";
        public const int MaxStars = 25;

        [GooglePageRef("KingChestsOrder"), Dependency]
        private List<KingChestOrderDef> _chestOrders;

        [Dependency] private Dictionary<string, KingChestOrderDef> _chestOrdersDict;
        [Dependency] private DesertWarsChestModule _chestModule;


        public void AddStar(){
            // Stars beyond the maximum are dropped rather than saved up.
            if (State.Stars < MaxStars)
            {
                State.Stars++;
            }
        }

        public int Stars => State.Stars;

        public bool CanOpen(){
            return State.Stars == MaxStars;
        }


        [SharedCommand]
        internal List<ChestsRewardDef> TryOpenChest(){
            // A partial count returns null and keeps the stars.
            if (State.Stars == MaxStars)
            {
                // Stars reset before the tag is chosen and the rewards granted.
                State.Stars = 0;
                string chestTag = GetNextChestTag();

                return _chestModule.GiveChestByTag(chestTag);
            }
			

            return null;
        }

		private string GetNextChestTag()
		{
			int order = State.CurrentChestOrderIndex;

			while (true)
			{
				if (_chestOrdersDict.ContainsKey(order.ToString()))
				{
					if (!_chestOrdersDict[order.ToString()].IsOneTime || State.CurrentLapInChestMap == 0)
					{
						State.CurrentChestOrderIndex = order + 1;
						return _chestOrdersDict[order.ToString()].ChestOrder;
					}
					else
					{
						order++;
					}
				}
				else
				{
					order = 0;
					State.CurrentLapInChestMap++;
				}
			}
		}

        [SharedCommand]
        internal void DebugGetAllStars()
        {
            // Outside debug builds this command does nothing; in debug it fills the stars so the
            // chest can be opened.
            if (!SharedLogicSettings.IsDebug)
            {
                return;
            }
            State.Stars = MaxStars;
        }
    }
}
