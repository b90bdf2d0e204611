/*
 * Scoreboard screen that builds a fixed number of rows per team and refreshes them whenever
 * ScoreboardStateHolder raises OnUpdateState. Green always holds the local player's team and red
 * everyone else; players are split by comparing their Team with the local Photon player's team.
 * Before any scoreboard state exists, the first green row shows the local player and the other
 * rows wait. OnEnable resets rows to waiting and then refreshes, while refreshes are skipped
 * whenever the screen or its container is inactive. ShowEndOfGame marks the match finished, which
 * changes what GotoMainMenu does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.SharedLogic;
using DraviBex.Localization;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using TestPlugins.DesertWars.Protobuff;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DesertWars
{
    /// <summary>
    /// Scene-assigned references for one team column: the parent for rows, the row list filled at
    /// runtime, and the score text.
    /// </summary>
    [Serializable]
    public class MatchStatisticTeam
    {
        public Transform Container;
        public List<MatchPlayerStatistic> Members;
        public Text Score;
        
        public enum MatchTeam
        {
            Observer,
            Player,
            Enemy,
        }
        
    }
    
    public class MatchStatisticScreen : Photon.PunBehaviour
    {
        [SerializeField] private GameObject _screenContainer;
        [SerializeField] private MatchPlayerStatistic _playerStatsPrefab;
        [SerializeField] private MatchStatisticTeam _redTeam;
        [SerializeField] private MatchStatisticTeam _greenTeam;
        /// <summary>
        /// UpdateTeamView indexes Members from 0 up to this value, so each team must end up with at
        /// least this many rows.
        /// </summary>
        [SerializeField] private int _maxPlayersPerTeam = 3;
        [SerializeField] private GameObject _closeButton;
        [SerializeField] private GameObject _menuButton;
        [SerializeField] private Text _caption;

        [Dependency] private Gui _gui;
        [Dependency] private ScoreboardStateHolder _scoreboardStateHolder;
        [Dependency] private LocalizationData _localizationData;
        [Dependency] private TutorialModule _tutorialModule;

        /// <summary>
        /// Set at the end of Awake; OnEnable refreshes only once it is set.
        /// </summary>
        private bool _initDone;
        /// <summary>
        /// Chooses between an immediate exit and a confirmation dialog in GotoMainMenu.
        /// </summary>
        private bool _matchFinished;

        void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
            // Instantiate copies the inactive state, which is why InitTeam activates each clone
            // explicitly.
            _playerStatsPrefab.gameObject.SetActive(false);
            // Removed again in OnDestroy.
            _scoreboardStateHolder.OnUpdateState += UpdateView;

            InitTeam(_redTeam);
            InitTeam(_greenTeam);
            _initDone = true;
            UpdateView();
        }

        void InitTeam(MatchStatisticTeam team)
        {
            // Rows are appended, not replacing existing entries, so rows already in the list keep
            // the lower indexes.
            for (int j = 0; j < _maxPlayersPerTeam; j++)
            {
                MatchPlayerStatistic playerStats = Instantiate(_playerStatsPrefab);
                team.Members.Add(playerStats);
                playerStats.transform.SetParent(team.Container, false);
                playerStats.gameObject.SetActive(true);
            }
            team.Score.text = "0";
        }

        void OnDestroy()
        {
            _scoreboardStateHolder.OnUpdateState -= UpdateView;
        }

        void OnEnable()
        {
            HideAll();
            if (!_initDone)
            {
                return;
            }

            UpdateView();

            if (_menuButton != null)
            {
                _menuButton.SetActiveFast(_tutorialModule.FirstBattleFinished);
            }
        }

        void UpdateView()
        {
            // Skipped refreshes are caught up by OnEnable when the screen is shown again.
            if (_screenContainer != null && !_screenContainer.activeSelf)
            {
                return;
            }
            if (!gameObject.activeSelf)
            {
                return;
            }

            UpdateTeamView(_greenTeam, true);
            UpdateTeamView(_redTeam, false);
        }

        private void UpdateTeamView(MatchStatisticTeam team, bool isPlayerTeam)
        {
            if (_scoreboardStateHolder.State == null)
            {
                for (int i = 0; i < team.Members.Count; i++)
                {
                    team.Members[i].Waiting(isPlayerTeam);
                }
                if (isPlayerTeam)
                {
                    // Needs at least one row in the green team.
                    team.Members[0].ShowPlayer();
                }
                return;
            }
            // Example: with the local team 1 and players on teams 1, 2, 1, green gets both team-1
            // players in state order and red gets the team-2 player.
            ScoreboardPlayerState[] players = _scoreboardStateHolder.State.Players.Where(x => isPlayerTeam
                ? x.Team == PhotonNetwork.player.GetTeam()
                : x.Team != PhotonNetwork.player.GetTeam()).ToArray();
            // Players beyond _maxPlayersPerTeam get no row but still count toward this score.
            team.Score.text = players.Sum(x => x.Items.Count).ToString();
            
            for (int i = 0; i < _maxPlayersPerTeam; i++)
            {
                if (players.Length > i)
                {
                    team.Members[i].ShowPlayer(players[i], isPlayerTeam);
                }
                else
                {
                    team.Members[i].Waiting(isPlayerTeam);
                }
            }
        }

        private void HideAll()
        {
            // Only rows both teams have are reset, and the green rows get the player colour here.
            for (int i = 0; i < _redTeam.Members.Count && i < _greenTeam.Members.Count; i++)
            {
                _redTeam.Members[i].Waiting(false);
                _greenTeam.Members[i].Waiting(true);
            }
        }

        public void GoBack()
        {
            _gui.Hide(gameObject);
        }

        /// <summary>
        /// After ShowEndOfGame this exits at once; before it, a dialog asks first. The screen is
        /// closed in both cases.
        /// </summary>
        public void GotoMainMenu()
        {
            if (_matchFinished)
            {
                BackButtonHandler.ExitToMainMenuNow();
            }
            else
            {
                BackButtonHandler.ExitToMenuDialog();
            }

            _gui.Close(gameObject);
        }

        public void ShowEndOfGame(bool victory)
        {
            // Hiding the close button leaves the menu button as the way out once the match has
            // ended.
            _closeButton.SetActive(false);
            _caption.text = _localizationData.Get(victory ? "Victory" : "Defeat");
            _matchFinished = true;
        }
    }
}
