/*
 * Spawns cars when the server assigns spawn points and resolves those assignments to scene
 * positions. SafeStart collects every child SpawnPoint, including inactive ones, and splits them
 * into per-team arrays. It then subscribes to server messages, and OnDestroy unsubscribes. A
 * SpawnPlayer message goes to OnSpawnPointChosen. The spawn index it carries is later resolved
 * through GetSpawnPoint against the team's array. SetupIgnoreCollision lets a team's cars pass
 * through that team's force field.
 */
using System.Collections.Generic;
using System.Linq;
using TestPlugins.DesertWars.Protobuff;
using UnityDI;
using UnityEngine;
using MessagePack;
using DraviBex.SharedLogic.Modules;

namespace DesertWars
{
    public class SpawnPoints : InitableMonoBehaviour
    {
        [Dependency] private CarsModule _carsModule;
        [Dependency] private PhotonServerInterface _photonServerInterface;
    
        private bool _isWaitingForSpawnPoint;

        private SpawnPoint[] Points;
        private Dictionary<Team, SpawnPoint[]> TeamPoints = new Dictionary<Team, SpawnPoint[]>();

        public SpawnForceField[] ForceFields;
        
        protected override void SafeStart()
        {
            base.SafeStart();
            ContainerHolder.Container.BuildUp(this);
            Points = GetComponentsInChildren<SpawnPoint>(true);
            // Points whose Team is neither Alpha nor Beta end up in neither array, so they can
            // never be chosen.
            TeamPoints[Team.Alpha] = Points.Where(x => x.Team == Team.Alpha).ToArray();
            TeamPoints[Team.Beta] = Points.Where(x => x.Team == Team.Beta).ToArray();

            _photonServerInterface.OnServerMessage += OnServerMessage;
        }
    
        private void OnServerMessage(DesertWarsServerMessage message)
        {
            if (message.SpawnPlayer != null)
            {
                var spawnPlayer = message.SpawnPlayer;
                // The team is narrowed to a byte so it fits in the instantiation data passed with
                // the car.
                OnSpawnPointChosen(spawnPlayer.PlayerId, (byte) spawnPlayer.Team, spawnPlayer.SpawnPointIndex);
            }
        }

        private void OnDestroy()
        {
            _photonServerInterface.OnServerMessage -= OnServerMessage;
        }

        /// <summary>
        /// Acts on messages for the local player and, on the master client, for bot seats; other
        /// players spawn their own cars.
        /// </summary>
        public void OnSpawnPointChosen(int playerId, byte teamByte, int spawnPointIndex)
        {
            if (playerId == PhotonNetwork.player.ID)
            {
                _isWaitingForSpawnPoint = false;
                if (CarScript.Player != null)
                {
                    CarScript.Player.DestroyCar();
                }
                // The instantiation data carries the serialized active car, team byte, spawn
                // index, false and player name, in that order; whatever reads it must use the same
                // order.
                PhotonNetwork.Instantiate("Car", Vector3.zero, Quaternion.identity, 0, new object[] { MessagePackSerializer.Serialize(_carsModule.ActiveCarClone), teamByte, spawnPointIndex, false, PhotonNetwork.playerName });
            }
            else if (PhotonNetwork.isMasterClient && playerId < PhotonNetwork.MAX_VIEW_IDS)
            {
                // A bot seat: its unit id is the view id of a scene object.
                BotSpawner.Spawn(playerId, teamByte, spawnPointIndex);
            }
        }
    
        /// <summary>
        /// The index counts within the team's own array, not all points; an index outside it
        /// throws.
        /// </summary>
        public Transform GetSpawnPoint(Team team, int index)
        {
            return TeamPoints[team][index].transform;
        }

        public void SetupIgnoreCollision(GameObject carGo, Team team)
        {
            var allColliders = carGo.GetComponentsInChildren<Collider>();
            // First throws when no force field is set for the team.
            var forceField = ForceFields.First(x => x.Team == team);
            foreach (var carCollider in allColliders)
            {
                Physics.IgnoreCollision(carCollider, forceField.ForceField);
            }
        }
    }
}
