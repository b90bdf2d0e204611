/*
 * Keeps the latest scoreboard sent by the server and answers per-unit and per-team queries from
 * it. Start injects the server interface and subscribes, and OnDestroy unsubscribes. Each message
 * that carries a scoreboard replaces the stored state and then raises OnUpdateState. Until the
 * first scoreboard arrives, PlayersCount and the per-unit getters return 0 or Team.None.
 * IsMostFrags, IsMostPickups, GetTeamScore and IsPlayerTeamWon read the state directly, so they
 * should only be called after an update.
 */
using System;
using System.Linq;
using TestPlugins.DesertWars.Protobuff;
using UnityDI;
using UnityEngine;

namespace DesertWars
{
    public class ScoreboardStateHolder : MonoBehaviour
    {
        [Dependency] private PhotonServerInterface _photonServerInterface;

        private ScoreboardState _scoreboardState;

        private void Start()
        {
            ContainerHolder.Container.BuildUp(this);
            _photonServerInterface.OnServerMessage += OnServerMessage;
        }

        private void OnDestroy()
        {
            _photonServerInterface.OnServerMessage -= OnServerMessage;
        }

        private void OnServerMessage(DesertWarsServerMessage message)
        {
            if (message.ScoreboardState != null)
            {
                _scoreboardState = message.ScoreboardState;
                _scoreboardState.Players = _scoreboardState.Players.ToList(); // копия
                // Raised only after the stored state has been replaced, so subscribers always read
                // the new state.
                OnUpdateState();
            }
        }

        public int PlayersCount { get => _scoreboardState != null ? _scoreboardState.Players.Count : 0; }
        /// <summary>
        /// Compares only against teammates, and a tie still counts as most: with 5 kills against a
        /// teammate's 5 the result is true. The unit itself is in the list and passes its own
        /// comparison.
        /// </summary>
        public bool IsMostFrags(int unitId)
        {
            var player = GetByUnitId(unitId);
            var localPlayerFrags = player.Kills;
            foreach (var p in _scoreboardState.Players)
            {
                if (player.Team != p.Team) continue;
                if (p.Kills > localPlayerFrags)
                    return false;
            }
            return true;
        }
        
        public bool IsMostPickups(int unitId)
        {
            var player = GetByUnitId(unitId);
            var localPlayerItems = player.Items.Count;
            // A unit with no pickups is never reported as top picker, even if every teammate also
            // has zero.
            if (localPlayerItems == 0) return false;
            foreach (var p in _scoreboardState.Players)
            {
                if (player.Team != p.Team) continue;
                if (p.Items.Count > localPlayerItems)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Linear search; returns the first match, or null when no player has the id.
        /// </summary>
        private ScoreboardPlayerState GetByUnitId(int unitId)
        {
            foreach (var p in _scoreboardState.Players)
            {
                if (p.UnitId == unitId)
                    return p;
            }

            return null;
        }

        public int GetFrags(int unitId)
        {
            if (_scoreboardState == null)
                return 0;
            var player = GetByUnitId(unitId);
            return player == null ? 0 : player.Kills;
        }

        public int GetDeaths(int unitId)
        {
            if (_scoreboardState == null)
                return 0;
            var player = GetByUnitId(unitId);
            return player == null ? 0 : player.Deaths;
        }

        /// <summary>
        /// A unit's score is the number of items it holds, not a separate value.
        /// </summary>
        public int GetScore(int unitId)
        {
            if (_scoreboardState == null)
                return 0;
            var player = GetByUnitId(unitId);
            return player == null ? 0 : player.Items.Count;
        }

        public Team GetTeam(int unitId)
        {
            if (_scoreboardState == null)
                return Team.None;
            var player = GetByUnitId(unitId);
            return player == null ? Team.None : player.Team;
        }

        /// <summary>
        /// Sums item counts over the list; it does not read AlphaScore or BetaScore, which
        /// GetWinner uses.
        /// </summary>
        public int GetTeamScore(Team team)
        {
            var result = 0;
            foreach (var p in _scoreboardState.Players)
            {
                if (p.Team == team)
                    result += p.Items.Count;
            }

            return result;
        }

        public bool IsPlayerTeamWon()
        {
            return PhotonNetwork.player.GetTeam() == GetWinner();
        }

        /// <summary>
        /// Uses the server's team totals, and an equal score returns Team.None.
        /// </summary>
        private Team GetWinner()
        {
            if (_scoreboardState.AlphaScore > _scoreboardState.BetaScore)
                return Team.Alpha;
            if (_scoreboardState.BetaScore > _scoreboardState.AlphaScore)
                return Team.Beta;
            return Team.None; /* ничья */
        }

        public ScoreboardState State
        {
            get => _scoreboardState;
        }

        /// <summary>
        /// Starts with an empty handler so invoking it with no subscribers does not throw.
        /// </summary>
        public event Action OnUpdateState = () => { };
    }
}
