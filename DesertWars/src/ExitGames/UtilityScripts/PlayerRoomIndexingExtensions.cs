/*
 * Extension that returns a player's room index from the scene's single indexing component, or -1
 * if none exists.
 */
using UnityEngine;

namespace ExitGames.UtilityScripts
{
    public static class PlayerRoomIndexingExtensions
    {
        public static int GetRoomIndex(this PhotonPlayer player)
        {
            if (PlayerRoomIndexing.instance == null)
            {
                Debug.LogError("Missing PlayerRoomIndexing Component in Scene");
                // -1 is the value callers get when the indexing component is missing.
                return -1;
            }

            return PlayerRoomIndexing.instance.GetRoomIndex(player);
        }
    }
}
