/*
 * Pairs a force-field collider with the team it belongs to.
 */
using TestPlugins.DesertWars.Protobuff;
using UnityEngine;

namespace DesertWars
{
    [System.Serializable]
    public class SpawnForceField
    {
        public Collider ForceField;
        public Team Team;
    }
}
