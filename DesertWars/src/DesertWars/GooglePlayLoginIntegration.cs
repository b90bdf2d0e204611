using System;
using UnityEngine;

namespace DesertWars
{
    /// <summary>Google Play Games sign-in: not available here, so the player stays signed out.</summary>
    public class GooglePlayLoginIntegration
    {
        public bool LoggedIn => false;

        public event Action OnStateChanged;

        /// <summary>The attempt fails; listeners are told, and see the player still signed out.</summary>
        public void Login(bool interactive)
        {
            Debug.Log("Google Play Games: sign-in is not available, still signed out");
            if (OnStateChanged != null)
            {
                OnStateChanged();
            }
        }

        public void Logout()
        {
        }
    }
}
