/*
 * Statistics of one battle, written with MessagePack under keys starting at 1. GiveRewards reads
 * the outcome and counts and sets FirstVictory.
 */
namespace S
{
using MessagePack;
    [MessagePackObject]
    public class BattleResult
    {
        [Key(1)]
        public int Destroyed;
        [Key(2)]
        public int Damage;
        [Key(3)]
        public int Collected;
        [Key(4)]
        public bool FirstVictory;
        [Key(5)]
        public int Ingame;
        [Key(6)]
        public int Exp;
        [Key(7)]
        public int Real;
        [Key(8)]
        public int DamageReceived;
        [Key(9)]
        public int Deaths;
        [Key(10)]
        public bool Victory;
        [Key(11)]
        public bool MostKills;
        [Key(12)]
        public bool MostPickups;
    }
}
