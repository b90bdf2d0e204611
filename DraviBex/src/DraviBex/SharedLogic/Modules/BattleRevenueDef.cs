/*
 * One BattleRevenues row: the winning payouts for the player level it matches.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class BattleRevenueDef
    {
        public string Id;
        public int PlayerLevel;
        public int VictoryIngame;
        public int VictoryReal;
    }
}
