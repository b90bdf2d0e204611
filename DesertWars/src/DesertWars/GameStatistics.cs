/*
 * Turns game events into single log lines. Each public method passes an event name, followed by
 * alternating field names and values, to Log. Log prints them as name=value pairs after an
 * "Analytics: " prefix. Values are formatted with the invariant culture, so numbers read the same
 * under any device locale.
 */
using System.Globalization;
using UnityEngine;

namespace DesertWars
{
    /// <summary>Game analytics events: each one is only written as a log line.</summary>
    public static class GameStatistics
    {
        public static void OnUnableToConnect(string cause)
        {
            Log("UnableToConnect", "cause", cause);
        }

        public static void OnDisconnect(string cause)
        {
            Log("Disconnect", "cause", cause);
        }

        public static void OnDeath(string carId, string weaponId, int lifeSeconds, int score, string battleId)
        {
            // For example, OnDeath("Sedan", "Gun", 42, 7, "b1") logs "Analytics: Death car=Sedan
            // weapon=Gun lifeSeconds=42 score=7 battle=b1".
            Log("Death", "car", carId, "weapon", weaponId, "lifeSeconds", lifeSeconds, "score", score, "battle", battleId);
        }

        /// <summary>
        /// distance is a float, so it prints with the invariant dot, for example 12.5.
        /// </summary>
        public static void OnKill(string carId, string weaponId, int carLevel, int weaponLevel, string scene, bool victimIsBot, float distance, string victimCarId, string battleId)
        {
            Log("Kill", "car", carId, "weapon", weaponId, "carLevel", carLevel, "weaponLevel", weaponLevel, "scene", scene, "victimIsBot", victimIsBot, "distance", distance, "victimCar", victimCarId, "battle", battleId);
        }

        public static void OnVideoWatched(string screen, string placement, string itemId)
        {
            Log("VideoWatched", "screen", screen, "placement", placement, "item", itemId);
        }

        public static void OnFirstPurchase(string sku, decimal price, string currency, string family, string screen, int ingame, int real, float winRate, int sessionNumber)
        {
            Log("FirstPurchase", "sku", sku, "price", price, "currency", currency, "family", family, "screen", screen, "ingame", ingame, "real", real, "winRate", winRate, "session", sessionNumber);
        }

        public static void OnTutorialStatStep(string step)
        {
            Log("TutorialStep", "step", step);
        }

        public static void OnBattleStarted(string carId, string weaponId, int carLevel, int weaponLevel, string scene, int botCount, string battleId, int sessionNumber)
        {
            Log("BattleStarted", "car", carId, "weapon", weaponId, "carLevel", carLevel, "weaponLevel", weaponLevel, "scene", scene, "bots", botCount, "battle", battleId, "session", sessionNumber);
        }

        public static void OnBattleEnded(string carId, string weaponId, string scene, bool victory, int seconds, int score, int frags, int deaths, string battleId)
        {
            Log("BattleEnded", "car", carId, "weapon", weaponId, "scene", scene, "victory", victory, "seconds", seconds, "score", score, "frags", frags, "deaths", deaths, "battle", battleId);
        }

        public static void OnBattleAbandoned(int seconds, string reason, int frags, int deaths, int score, string carId, string weaponId, string battleId)
        {
            Log("BattleAbandoned", "seconds", seconds, "reason", reason, "frags", frags, "deaths", deaths, "score", score, "car", carId, "weapon", weaponId, "battle", battleId);
        }

        /// <summary>
        /// params lets callers pass the pairs inline; a call with no fields logs just the prefix
        /// and the event name.
        /// </summary>
        private static void Log(string name, params object[] fields)
        {
            string line = "Analytics: " + name;
            // Fields are read in pairs, and i + 1 < Length stops before a trailing name that has
            // no value, so with an odd count the last field is dropped.
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                // A null value formats as an empty string, giving "name="; booleans print as True
                // or False.
                line += " " + fields[i] + "=" + string.Format(CultureInfo.InvariantCulture, "{0}", fields[i + 1]);
            }
            Debug.Log(line);
        }
    }
}
