/*
 * String constants naming the regular, achievement and weekly quest classes.
 */
using MessagePack;

namespace S
{
    public class QuestClass
    {
        public const string Regular = "Regular"; // Basic quests
        public const string Achievement = "Achievement";
        public const string Weekly = "Weekly";
    }
}
