using UnityEngine;

namespace DesertWars
{
    /// <summary>Session analytics: the number of this start of the game, counted in PlayerPrefs.</summary>
    public class SessionStatistics
    {
        private const string SessionNumberKey = "SessionNumber";
        private static int _sessionNumber;

        /// <summary>1 on the first start of the game; read first, it counts this start.</summary>
        public static int SessionNumber
        {
            get
            {
                if (_sessionNumber == 0)
                {
                    _sessionNumber = PlayerPrefs.GetInt(SessionNumberKey, 0) + 1;
                    PlayerPrefs.SetInt(SessionNumberKey, _sessionNumber);
                }
                return _sessionNumber;
            }
        }

        public void OnMatchFinished(bool victory)
        {
            Debug.Log("Analytics: MatchFinished session=" + SessionNumber + " victory=" + victory);
        }
    }
}
