/*
 * Asset holding client settings: the Photon server version tag, the chat server host, port and
 * channel, the store's public key, and a debug switch that turns the tutorial off.
 */
using DraviBex.ClientConfig;

using UnityEngine;

namespace DesertWars {
    [CreateAssetMenu (fileName = "DesertWarsConfig", menuName = "Desert Wars Config", order = 1)]
    public class DesertWarsConfig : Config {

        [Header ("Photon")] public string PhotonServerVersion = "pc_1.10.107dev";

        [Header ("Chat Server")] 
        public string ChatIp = "chat.game.example";
        public int ChatPort = 8001;
        public string ChatChannelName = "main";

        [Header ("Store")]
        public string GooglePublicKey =
            "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        
        [Header ("Debug")]
        public bool DisableTutorial = true;
    }
}
