/*
 * Keeps booleans in PlayerPrefs as 1 or 0; any nonzero stored int reads as true.
 */
using UnityEngine;

namespace DesertWars
{
    public static class PlayerPrefsExtended
    {
        public static bool GetBool(string key, bool defaultValue = false)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
