/*
 * Runs the client side of a point-grabbing match from server messages. Each
 * DesertWarsServerMessage raised by PhotonServerInterface moves _currentState to a new FSM state
 * and updates the HUD, screens, tutorial steps and statistics. The state then decides whether cars
 * may move (IsMovingAllowed, recomputed after every message) and whether pickables may spawn
 * (IsDropItemsAllowed). Update refreshes the skirmish player count or the team points each frame.
 * On FinishMatch a coroutine slows time, shows the victory or defeat screen, destroys all cars and
 * exits to the main menu. Leaving by the back button or pausing the app reports an abandoned
 * battle.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using TestPlugins.DesertWars.Protobuff;
using MessagePack;
using DraviBex.Localization;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using DraviBex.UI;
using DraviBex.Utils;
using UnityDI;
using UnityEngine;

namespace DesertWars
{
    public class GrabPointsGameMode : InitableMonoBehaviour
    {
        /// <summary>
        /// Invoked on each CountdownStart message, after the state has become Countdown. It starts
        /// as an empty delegate so it can be called without a null check.
        /// </summary>
        public Action OnCountdownStart = () => { };

        [SerializeField]
        private string _pickablePrefabName = "pickable_barrel";
        [SerializeField]
        private Widget3dSpawner _hudPositionIndicator;
        [SerializeField]
        private int _collectToWin;
        [SerializeField]
        private int _maxPickupSpawn = 15;
        [SerializeField]
        private float PickableRespawnPeriod = 10f;
        [SerializeField]
        private int _countdownSecondsMax;
        /// <summary>
        /// Pickables are created 0.5 units from this point in a random horizontal direction, then
        /// dropped at the point itself.
        /// </summary>
        [SerializeField]
        private Transform _cubeSpawnPoint;
        [Dependency]
        private TutorialModule _tutorialModule;

        [SerializeField]
        private PhotonView _photonView;

        [Dependency]
        private BattleResultsCollector _battleResultsCollector;
        [Dependency]
        private Gui _gui;
        [Dependency]
        private SpawnPoints _spawnPoints;
        [Dependency]
        private ScoreboardStateHolder _scoreboardStateHolder;
        [Dependency]
        private PhotonServerInterface _photonServerInterface;
        [Dependency]
        private LocalizationData _localizationData;
        [Dependency]
        private MusicController _musicController;
        [Dependency]
        private DesertWarsPurchaser _purchaser;
        [Dependency]
        private CarsModule _carsModule;
        [Dependency]
        private SessionStatistics _sessionStatistics;

        /// <summary>
        /// Delay in seconds handed to the starting-match screen when PrepareToStart arrives.
        /// </summary>
        private float MatchStartDelay = 3f;

        public FSMGrabPoints.FsmState CurrentState
        {
            get { return _currentState; }
        }

        private FSMGrabPoints.FsmState _currentState;

        private HUD _hud;

        /// <summary>
        /// States in which cars may move. PrepareToStart and MatchEnd are not listed, so cars are
        /// held while a match is being prepared and after it ends.
        /// </summary>
        private FSMGrabPoints.FsmState[] _statesForMoving = new[]
        {
            FSMGrabPoints.FsmState.Skirmish,
            FSMGrabPoints.FsmState.Countdown,
            FSMGrabPoints.FsmState.Match
        }; 
        
        /// <summary>
        /// States in which pickables may spawn. Skirmish is not listed, so items appear only once
        /// the match has started.
        /// </summary>
        private FSMGrabPoints.FsmState[] _allowedForDrop = new[] {FSMGrabPoints.FsmState.Match, FSMGrabPoints.FsmState.Countdown};

        protected override void SafeStart()
        {
            base.SafeStart();
            // Registered when it starts too: after the tutorial mission this mode starts in a
            // scene that was loaded without it, and the cars it spawns take it as a dependency.
            ContainerHolder.Container.RegisterInstance(this);
            // OnDestroy removes this same handler, so messages are handled only between start and
            // destruction.
            _photonServerInterface.OnServerMessage += OnServerMessage;
            
        }

        /// <summary>
        /// Read from the room's "Guid" custom property on InitPlayer; the statistics calls read
        /// that property again themselves.
        /// </summary>
        private string MatchGuid = string.Empty;
        /// <summary>
        /// Counted on PrepareToStart and reported with the battle-start statistics.
        /// </summary>
        private int BotCount;
        /// <summary>
        /// Set on StartMatch; the battle-end and abandon statistics report the whole seconds
        /// elapsed since then.
        /// </summary>
        private DateTime MatchStartTime;

        /// <summary>
        /// Handles one message kind per call. Fields are tested in a fixed order and the first
        /// non-null one wins. Whichever branch runs, even none, IsMovingAllowed is recomputed from
        /// the resulting state at the end.
        /// </summary>
        private void OnServerMessage(DesertWarsServerMessage message)
        {
            if (message.InitPlayer != null)
            {
                // InitPlayer shows the HUD and blanks it (big text, countdown tick, health, both
                // team scores at 0), so nothing from an earlier battle stays visible.
                _hud = _gui.Show<HUD>(GuiScreenType.Standalone, false);
                _hud.SetBigText(string.Empty, 0f);
                _hud.SetCountdownTick(string.Empty);
                _hud.HealthVisible = false;

                _hud.ClearHud();
                _hud.SetPoints(Team.Alpha, 0);
                _hud.SetPoints(Team.Beta, 0);

                // Tells the results collector that a new battle begins, before any result of it is
                // written.
                _battleResultsCollector.OnNewBattleStarted();
                MatchGuid = PhotonNetwork.room.CustomProperties["Guid"] as string;
            }
            else if (message.Skirmish != null)
            {
                // Only the master client changes the room. It opens the room here so players can
                // join during skirmish, and PrepareToStart closes it again.
                if (PhotonNetwork.isMasterClient && PhotonNetwork.room != null)
                {
                    PhotonNetwork.room.IsOpen = true;
                }
                
                if (PhotonNetwork.room != null)
                {
                    // Update keeps refreshing this count every frame while the state stays
                    // Skirmish.
                    _hud.SetSkirmishPlayers(AvailablePlayers, PhotonNetwork.room.MaxPlayers);
                    _hud.SetStatusText(string.Empty);
                }
                
                _currentState = FSMGrabPoints.FsmState.Skirmish;
            }
            else if (message.PrepareToStart != null)
            {
                Debug.Log("PrepareToStart");
                _musicController.PlayRandomBattleMusic();
                
                if (PhotonNetwork.isMasterClient && PhotonNetwork.room != null)
                {
                    PhotonNetwork.room.IsOpen = false;
                }
                
                // Bots are counted from the players list before the cars are reset.
                BotCount = CarScript.PlayersList.Count(c => c.IsBot);
                
                ResetAllCars();
                // The screen is kept in _startingMatchScreen so StartMatch can hide it; its
                // completion callback only logs.
                _startingMatchScreen = _gui.Show<RespawnScreen>(GuiScreenType.Standalone, false);
                _startingMatchScreen.Setup(_localizationData.Get("Startingmatch"), _localizationData.Get("Getready"), MatchStartDelay, () =>
                {
                    Debug.Log("Match is started!!!!");
                }, showStatisticsScreen: true);
                
                _currentState = FSMGrabPoints.FsmState.PrepareToStart;
            }
            else if (message.StartMatch != null)
            {
                // The null check covers a StartMatch that arrives without an earlier
                // PrepareToStart.
                if (_startingMatchScreen != null)
                {
                    _gui.Hide(_startingMatchScreen.gameObject, false);
                }
                
                // The HUD is shown again and reset: zero points, respawn flag off, big text and
                // tick cleared, and the keep-cubes hint shown.
                _hud = _gui.Show<HUD>(GuiScreenType.Standalone, false);
                
                _hud.SetPoints(Team.Alpha, 0);
                _hud.SetPoints(Team.Beta, 0);
                _hud.Respawning = false;
                _hud.ClearHud();

                _hud.SetBigText(string.Empty, 0f);
                _hud.SetCountdownTick(string.Empty);
                _hud.SetStatusText(_localizationData.Get("inGameHints_keepCubes"));

                _currentState = FSMGrabPoints.FsmState.Match;
                
                // The travelled distance starts again at 0, so FinishMatch adds only this match's
                // distance.
                CarRestoreScript.TotalDistancePlayer = 0;
                MatchStartTime = DateTime.UtcNow;

                // During the tutorial only a tutorial step is logged. Otherwise a full
                // battle-start event is sent with car, weapon, upgrade levels, scene, bot count,
                // room guid and session number.
                if (_tutorialModule.CurrentStep == TutorialStep.WaitingBattleOpen)
                {
                    GameStatistics.OnTutorialStatStep("Battle_Started");
                    // The battle is open: the tutorial's battle step begins.
                    SharedLogicCommand.TutorialModule.NextStep();
                }
                else
                {
                    CarState activeCarClone = _carsModule.ActiveCarClone;
                    GameStatistics.OnBattleStarted(
                        activeCarClone.CarId,
                        activeCarClone.MainWeaponId,
                        _carsModule.CurrentCarUpgrade.Level,
                        _carsModule.CurrentWeaponUpgrade.Level,
                        SceneManagerExtensions.CurrentSceneName,
                        BotCount,
                        PhotonNetwork.room.CustomProperties["Guid"] as string,
                        SessionStatistics.SessionNumber
                    );
                }
            }
            else if (message.CountdownStart != null)
            {
                var countdownStart = message.CountdownStart;
                // The text depends on whether the team counting down is the local player's team.
                _hud.SetBigText(_localizationData.Get(countdownStart.Team == CarScript.Player.Team ? "COUNTDOWN" : "ENEMY_COUNTDOWN"), 0f);
                _currentState = FSMGrabPoints.FsmState.Countdown;
                OnCountdownStart();
            }
            else if (message.CountdownCancel != null)
            {
                _hud.SetBigText(string.Empty, 0f);
                _hud.SetCountdownTick(string.Empty);
                // Cancelling goes back to Match, so movement and drops stay allowed.
                _currentState = FSMGrabPoints.FsmState.Match;
            }
            else if (message.CountdownTick != null)
            {
                var countdownTick = message.CountdownTick;
                _hud.SetBigText(string.Empty, 0f);
                // The shown number is the server time minus one, floored at 0. A tick of 3 shows
                // "2", and ticks of 1 or 0 both show "0". The second argument tells the HUD
                // whether the tick belongs to the player's team.
                _hud.SetCountdownTick(Mathf.Max(countdownTick.Time - 1, 0).ToString(CultureInfo.InvariantCulture), countdownTick.Team == CarScript.PlayerTeam);
            }
            else if (message.FinishMatch != null)
            {
                FinishMatch finishMatch = message.FinishMatch;

                // Victory means the winning team equals the local Photon player's team.
                bool victory = finishMatch.Winner == PhotonNetwork.player.GetTeam();

                int myId = PhotonNetwork.player.ID;
                // Most-kills, most-pickups and the collected score are set before OnBattleEnd and
                // RegisterResult, so both see the final values.
                _battleResultsCollector.SetMostKills(_scoreboardStateHolder.IsMostFrags(myId));
                _battleResultsCollector.SetMostPickups(_scoreboardStateHolder.IsMostPickups(myId));
                _battleResultsCollector.BattleResult.Collected = _scoreboardStateHolder.GetScore(myId);
                _battleResultsCollector.OnBattleEnd(victory);

                SharedLogicCommand.BattleResultsModule.RegisterResult(_battleResultsCollector.BattleResult, _purchaser.IsAnySubscriptionActive());
                // The tutorial's battle is over: its chest is next.
                if (_tutorialModule.CurrentStep == TutorialStep.PowerSlideAndBoost)
                {
                    SharedLogicCommand.TutorialModule.NextStep();
                }
                // The distance is truncated to whole units before it is added.
                SharedLogicCommand.GameStatisticsModule.AddTravelledDistance((int) CarRestoreScript.TotalDistancePlayer);
                SharedLogicCommand.GameStatisticsModule.AddPlayedGames();

                // MatchEnd is in neither state list, so movement and pickable spawning stop from
                // this message on.
                _currentState = FSMGrabPoints.FsmState.MatchEnd;
                StartCoroutine(MatchEndSequence(victory));

                if (_tutorialModule.CurrentStep == TutorialStep.WaitingBattleOpen)
                {
                    GameStatistics.OnTutorialStatStep("Battle_Ended");
                }
                else
                {
                    CarState activeCarClone = _carsModule.ActiveCarClone;
                    GameStatistics.OnBattleEnded(
                        activeCarClone.CarId,
                        activeCarClone.MainWeaponId,
                        SceneManagerExtensions.CurrentSceneName,
                        victory,
                        (int)(DateTime.UtcNow - MatchStartTime).TotalSeconds,
                        _scoreboardStateHolder.GetScore(myId),
                        _scoreboardStateHolder.GetFrags(myId),
                        _scoreboardStateHolder.GetDeaths(myId),
                        PhotonNetwork.room.CustomProperties["Guid"] as string
                        );
                }

                // The session statistics dependency is checked for null before use.
                if (_sessionStatistics != null)
                {
                    _sessionStatistics.OnMatchFinished(victory);
                }
            }
            else if(message.SpawnPickable != null)
            { 
                 // The server asks for a pickable; SpawnPickableObject acts only on the master
                 // client and only in a drop-allowed state.
                 SpawnPickableObject();
            }

            // Array.IndexOf returns -1 when the state is not listed.
            IsMovingAllowed = Array.IndexOf(_statesForMoving, _currentState) != -1;
        }
        
        private RespawnScreen _startingMatchScreen;

        /// <summary>
        /// Each frame lowers the time scale by 1.5 times the unscaled delta and the HUD alpha by 5
        /// times it. Unscaled time keeps this going while the game slows down. From 1.0 the loop
        /// ends near 0.25 after about (1 - 0.25) / 1.5 = 0.5 s of real time. Then it plays a sound,
        /// shows the result screen, waits for its animation, restores time and leaves the battle.
        /// </summary>
        private IEnumerator MatchEndSequence(bool victory)
        {
            var canvasGroup = _gui.Get<HUD>().GetComponent<CanvasGroup>();
            while (Time.timeScale > 0.25f)
            {
                var currentTimescale = Time.timeScale;
                currentTimescale -= Time.unscaledDeltaTime * 1.5f;
                Time.timeScale = Mathf.Clamp(currentTimescale, 0, 1);
                canvasGroup.alpha -= Time.unscaledDeltaTime * 5f;
                yield return null;
            }

            Animator screenAnimator = null;

            DarkTonic.MasterAudio.MasterAudio.PlaySound(victory ? "Victory" : "Defeat");
            
            if (victory)
            {
                var victoryScreen = _gui.Show<VictoryScreen>(GuiScreenType.Fs);
                screenAnimator = victoryScreen.GetComponent<Animator>();
            }
            else
            {
                var defeatScreen = _gui.Show<DefeatScreen>(GuiScreenType.Fs);
                screenAnimator = defeatScreen.GetComponent<Animator>();
            }
            var state = screenAnimator.GetCurrentAnimatorStateInfo(0);
            // Waits until layer 0 of the screen's animator is 99% through its current state.
            while (state.normalizedTime < 0.99)
            {
                state = screenAnimator.GetCurrentAnimatorStateInfo(0);
                yield return null;
            }

            // Both screens are hidden whichever one was shown.
            _gui.Hide<VictoryScreen>();
            _gui.Hide<DefeatScreen>();

            // Time.timeScale is global, so the slowed value would otherwise carry over into the
            // main menu.
            Time.timeScale = 1f;

            DestroyAllCars();
            BackButtonHandler.ExitToMainMenuNow();
        }
        
        private void ResetAllCars()
        {
            foreach(CarScript car in CarScript.PlayersList)
            {
                // Every car is marked not alive before it is reset for the match.
                car.damageable.isAlive = false;
                car.ResetBeforeMatch();
            }
        }
        
        /// <summary>
        /// Puts the local player's team score first: an Alpha player sees Alpha then Beta, a Beta
        /// player sees Beta then Alpha.
        /// </summary>
        private string TeamScoreString
        {
            get
            {
                var teamAlphaResult = _scoreboardStateHolder.State.AlphaScore;
                var teamBetaResult = _scoreboardStateHolder.State.BetaScore;

                if (PhotonNetwork.player.GetTeam() == Team.Alpha)
                {
                    return string.Format("{0} {1} : {2} {3}", _localizationData.Get("BlueTeam"), teamAlphaResult, teamBetaResult, _localizationData.Get("RedTeam"));
                }
                else
                {
                    return string.Format("{0} {1} : {2} {3}", _localizationData.Get("BlueTeam"), teamBetaResult, teamAlphaResult, _localizationData.Get("RedTeam"));
                }
            }
        }

        private void OnDestroy()
        {
            _photonServerInterface.OnServerMessage -= OnServerMessage;
            // The HUD exists only after InitPlayer or StartMatch has shown it.
            if (_hud != null)
            {
                _hud.ClearHud();
            }
        }

        /// <summary>
        /// Set only at the end of OnServerMessage, from _statesForMoving.
        /// </summary>
        public bool IsMovingAllowed { get; private set; }

        public bool IsDropItemsAllowed
        {
            get { return Array.IndexOf(_allowedForDrop, _currentState) != -1; }
        }

        /// <summary>
        /// Only the master client destroys the networked pickup objects, but every client clears
        /// both static pickup lists.
        /// </summary>
        private static void DestroyAllPickups()
        {
            Debug.LogWarning("Destroy all pickups!");
            if (PhotonNetwork.isMasterClient)
            {
                foreach (var pickupItem in PickupItem.AllPickupItems)
                {
                    PhotonNetwork.Destroy(pickupItem.gameObject);
                }
            }
            PickupItem.DisabledPickupItems.Clear();
            PickupItem.AllPickupItems.Clear();
        }

        private void DestroyAllCars()
        {
            // Loops over a copy, so it does not depend on PlayersList staying the same while cars
            // are destroyed.
            CarScript[] carsToDestroy = CarScript.PlayersList.ToArray();
		
            foreach(CarScript carToDestroy in carsToDestroy)
            {
                carToDestroy.DestroyCar();
            }
        }

        private int AvailablePlayers
        {
            get { return _scoreboardStateHolder.PlayersCount; }
        }

        private void Update()
        {
            // Without a room nothing is refreshed, since the skirmish branch reads the room's
            // player limit.
            if (PhotonNetwork.room == null)
            {
                return;
            }
            if (_currentState == FSMGrabPoints.FsmState.Skirmish)
            {
                _hud.SetSkirmishPlayers(AvailablePlayers, PhotonNetwork.room.MaxPlayers);
            }
            else if (_currentState == FSMGrabPoints.FsmState.Match || _currentState == FSMGrabPoints.FsmState.Countdown)
            {
                _hud.SetPoints(Team.Alpha, _scoreboardStateHolder.GetTeamScore(Team.Alpha));
                _hud.SetPoints(Team.Beta, _scoreboardStateHolder.GetTeamScore(Team.Beta));
            }
        }
        
        private void SpawnPickableObject()
        {
            if(!PhotonNetwork.isMasterClient)
            {
                return;
            }
            if (IsDropItemsAllowed)
            {
                Vector2 pointOnCircle = UnityEngine.Random.insideUnitCircle.normalized * .5f;
                Vector3 spawnCubeOffset = new Vector3(pointOnCircle.x, 0, pointOnCircle.y);
                // Created as a scene object with PhotonNetwork.InstantiateSceneObject, which the
                // master client is allowed to call.
                GameObject cubeGameObject = PhotonNetwork.InstantiateSceneObject(_pickablePrefabName, _cubeSpawnPoint.position + spawnCubeOffset, Quaternion.identity, 0, null);
                PickupItem pickupItem = cubeGameObject.GetComponent<PickupItem>();
                pickupItem.Drop(_cubeSpawnPoint.position, false, true, true);
            }
        }

        private string CountdownTeamNameForPlayer(Team countdownTeam)
        {
            // The player's own team is named "BlueTeam" and the other team "RedTeam".
            return PhotonNetwork.player.GetTeam() != countdownTeam
                ? _localizationData.Get("RedTeam")
                : _localizationData.Get("BlueTeam");
        }

        private void OnEnable()
        {
            // OnDisable removes these same handlers, so only an enabled mode reports leaving.
            BackButtonHandler.OnExitToMenu += OnLeaveBattle;
            BackButtonHandler.OnExitGame += OnLeaveBattle;
        }
        
        private void OnDisable()
        {
            BackButtonHandler.OnExitToMenu -= OnLeaveBattle;
            BackButtonHandler.OnExitGame -= OnLeaveBattle;
        }
        
        private void OnApplicationPause(bool paused)
        {
            // Pausing the app is reported the same way as quitting the battle.
            if (paused)
                OnLeaveBattle();
        }

        /// <summary>
        /// Reports an abandoned battle with the reason "Quit", the time since MatchStartTime, the
        /// player's frags, deaths and score, the active car and weapon, and the room guid.
        /// </summary>
        public void OnLeaveBattle()
        {
            CarState activeCarClone = _carsModule.ActiveCarClone;
            int myId = PhotonNetwork.player.ID;

            GameStatistics.OnBattleAbandoned(
                (int)(DateTime.UtcNow - MatchStartTime).TotalSeconds, 
                "Quit", 
                _scoreboardStateHolder.GetFrags(myId), 
                _scoreboardStateHolder.GetDeaths(myId), 
                _scoreboardStateHolder.GetScore(myId), 
                activeCarClone.CarId, 
                activeCarClone.MainWeaponId, 
                PhotonNetwork.room.CustomProperties["Guid"] as string
                );
        }
    }
}
