/*
 * Picks the word form that goes with a count.
 */
namespace DesertWars
{
    public static class Declension
    {
        /// <summary>
        /// Russian plural rules: 1, 21, 31... take the nominative; 2-4, 22-24... the genitive;
        /// 0, 5-20, 25-30... the plural.
        /// </summary>
        public static string GetDeclension(int n, string nominative, string genitive, string plural)
        {
            // Only the last two digits matter, once the sign is dropped: -121 becomes 21, which
            // takes the nominative.
            n = System.Math.Abs(n) % 100;
            // 11 to 19 take the plural even though they end in 1 to 4; 112 also lands here.
            if (n >= 11 && n <= 19)
            {
                return plural;
            }
            switch (n % 10)
            {
                case 1:
                    return nominative;
                case 2:
                case 3:
                case 4:
                    return genitive;
                default:
                    return plural;
            }
        }
    }
}
