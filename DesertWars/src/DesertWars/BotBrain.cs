/*
 * Drives an AI car by adding pathfinding components at Start and steering them through a separate
 * target object whose position VehiclePath follows. An FSMBot state machine decides what the bot
 * pursues: when a state is entered, OnChangeState checks for pickups, picks a ranked target or a
 * new patrol point. In each Update, while the car is owned locally, alive and out of the force
 * field, UpdateFSM moves the target object onto the current car, barrel or point and raises events
 * when that goal is gone, reached or timed out. Damage from a human enemy can redirect the bot
 * onto its attacker.
 */
namespace DesertWars
{
    using System.Collections.Generic;
    using UnityEngine;
    using Pathfinding;
    using System.Linq;
    using DraviBex.SharedLogic.Modules;
    using DraviBex.UI;
    using DraviBex.Utils;
    using TestPlugins.DesertWars.Protobuff;
    using UnityDI;

    public class BotBrain : MonoBehaviour
    {
        /// <summary>
        /// These dependencies are filled when Start calls BuildUp on the container, so they must
        /// not be read before that call.
        /// </summary>
        [Dependency] private ExperienceModule _expModule;
        [Dependency] private ScoreboardStateHolder _scoreboard;
        [Dependency] private GrabPointsGameMode grabPointsGameMode;

        private CarScript _carScript;

        private Damageable _damageable;

        private VehiclePath _vehiclePath;

        /// <summary>
        /// The path-target object that VehiclePath steers toward. It is a separate scene object,
        /// not a child, so OnDestroy destroys it explicitly.
        /// </summary>
        private Transform _targetDummy;

        public static bool MoveRoundMode = false;


        /// <summary>
        /// Static registry of bots: each bot adds itself in Start and removes itself in OnDestroy.
        /// </summary>
        public static List<BotBrain> Bots = new List<BotBrain>();

        private VehicleBotInput _vehicleBotInput;

        private CarScript _targetCar;
        private PickupItem _targetBarrel;
        private Transform _randomPoint;

        private FSMBot _fsm = new FSMBot();

        private float _barrelSelectPriority = 20f;

        private float _playerTeamBarrelSelectPriority = 0.2f;

        /// <summary>
        /// Seconds a car may stay the attack target, counted from _attackTargetTimestamp, before
        /// UpdateFSM raises timeout.
        /// </summary>
        private float _maxAttackTargetDuration = 25f;

        private float _attackTargetTimestamp;

        public static bool FireDisabled { get; set; }

        /// <summary>
        /// When set, GetPriorityTarget returns it at once, ranks nothing and raises no FSM event.
        /// </summary>
        public Transform OverrideTransform;

        public TargetType CurrenTargetType;

        /// <summary>
        /// The last transform chosen by GetPriorityTarget.
        /// </summary>
        public Transform CurrPriorityTransform;

        void Start()
        {
            UnityDI.ContainerHolder.Container.BuildUp(this);

            _carScript = GetComponent<CarScript>();
            _damageable = GetComponent<Damageable>();
            _damageable.OnBirth += OnRespawn;
            _damageable.OnDamage += OnDamage;
            if (grabPointsGameMode != null)
            {
                grabPointsGameMode.OnCountdownStart += OnCountdownStarted;
            }

            // Seeker computes paths, the smooth and funnel modifiers reshape them, and VehiclePath
            // follows the result toward _targetDummy.
            _vehicleBotInput = gameObject.AddComponent<VehicleBotInput>();
            var seeker = gameObject.AddComponent<Seeker>();
            seeker.detailedGizmos = true;
            var smoothModifier = gameObject.AddComponent<SimpleSmoothModifier>();
            smoothModifier.smoothType = SimpleSmoothModifier.SmoothType.OffsetSimple;
            smoothModifier.offset = 2f;
            var funnelModifier = gameObject.AddComponent<FunnelModifier>();
            funnelModifier.unwrap = false;
            _vehiclePath = gameObject.AddComponent<VehiclePath>();

            GameObject pathTarget = new GameObject("car_path_target");
            pathTarget.AddComponent<BotTarget>();
            _targetDummy = pathTarget.transform;
            _vehiclePath.target = _targetDummy;
            Bots.Add(this);

            CurrenTargetType = TargetType.RandomPoint;
            // The first patrol point is drawn from the BotRandomPoint objects enabled at this
            // moment.
            _randomPoint = BotRandomPoint.BotRandomPoints.RandomElement().transform;
            _fsm.OnEnterState += OnChangeState;
            // Sent only after OnEnterState is hooked, so the states entered on this first respawn
            // reach OnChangeState.
            OnRespawn();
            // The event is static, so OnDestroy must unhook it or the destroyed bot would stay
            // referenced.
            Damageable.OnSomebodyDied += OnSomebodyDied;
        }

        void OnSomebodyDied()
        {
        }

        void OnChangeState(FSMBot.FsmState state)
        {
            switch (state)
            {
                case FSMBot.FsmState.CheckPickables:
                    // Reports no pickables when none exist, or when the player is a novice and
                    // this bot, on a team other than the player's, already has a score above 2.
                    // For example, a score of 3 sends pickable_not_found.
                    if (PickupItem.AllPickupItems.Count == 0 ||
                        (_expModule.IsNoob && _carScript.Team != CarScript.PlayerTeam && _carScript.CurrScore > 2))
                    {
                        _fsm.ProcessEvent(FSMBot.FsmEvent.pickable_not_found);
                    }
                    else
                    {
                        _fsm.ProcessEvent(FSMBot.FsmEvent.pickable_found);
                    }

                    break;
                case FSMBot.FsmState.ChooseTarget:
                    // Runs on entry; UpdateFSM calls it again each frame while the state lasts,
                    // which covers a null result when nothing could be ranked.
                    GetPriorityTarget();
                    break;
                case FSMBot.FsmState.Patrool:
                    // A new point each time, so a reached point does not hold the bot there.
                    _randomPoint = BotRandomPoint.BotRandomPoints.RandomElement().transform;
                    break;
            }
        }

        private void UpdateFSM()
        {
            switch (_fsm.state)
            {
                case FSMBot.FsmState.AttackTarget:
                {
                    // The local player also counts as dead for a novice once health is at or below
                    // 0.25, so the bot gives up before finishing them.
                    if (_targetCar == null || _targetCar.damageable == null || !_targetCar.damageable.isAlive ||
                        (_targetCar == CarScript.Player && _expModule.IsNoob && _targetCar.damageable.Health <= 0.25f))
                    {
                        _fsm.ProcessEvent(FSMBot.FsmEvent.target_dead);
                    }
                    // A target attacked for longer than the limit is given up, and a new one is chosen.
                    else if (Time.time - _attackTargetTimestamp > _maxAttackTargetDuration)
                    {
                        _fsm.ProcessEvent(FSMBot.FsmEvent.timeout);
                    }

                    // Runs even after target_dead or timeout this frame, so the path target keeps
                    // the car's last position until the next state moves it.
                    if (_targetCar != null)
                        _targetDummy.transform.position = _targetCar.transform.position;
                    break;
                }

                case FSMBot.FsmState.CollectBarrel:
                    // A missing, destroyed or already picked-up barrel counts as collected,
                    // whoever took it.
                    if (_targetBarrel == null || _targetBarrel.transform == null || _targetBarrel.isPickedUp)
                    {
                        _fsm.ProcessEvent(FSMBot.FsmEvent.collected);
                    }
                    else
                    {
                        _targetDummy.transform.position = _targetBarrel.transform.position;
                    }

                    break;
                case FSMBot.FsmState.Patrool:
                    // A squared distance under 100 means within 10 units, so the bot need not
                    // reach the point exactly; a missing point also counts as reached.
                    if (_randomPoint == null || (transform.position - _randomPoint.position).sqrMagnitude < 100f)
                    {
                        _fsm.ProcessEvent(FSMBot.FsmEvent.target_reached);
                    }

                    if (_randomPoint != null)
                        _targetDummy.transform.position = _randomPoint.position;
                    break;
                case FSMBot.FsmState.ChooseTarget:
                    GetPriorityTarget();
                    break;
            }
        }



        private void OnRespawn()
        {
            _fsm.ProcessEvent(FSMBot.FsmEvent.respawn);
        }

        private void OnCountdownStarted()
        {
            // The grab-points countdown is fed to the FSM as a timeout, whatever state the bot is
            // in.
            _fsm.ProcessEvent(FSMBot.FsmEvent.timeout);
        }

        private void OnDamage(int damagerViewId, float damageAmount)
        {
            CarScript damagerCar = CarScript.GetByViewId(damagerViewId);
            // Damage from a teammate never changes the target.
            if (damagerCar.Team == _carScript.Team)
                return;
            if (_targetCar != damagerCar)
            {
                // Keeps attacking the current target if it has a score of 3 or more, and never
                // retargets onto another bot; only a human enemy attacker takes over.
                if (_targetCar != null && _fsm.state == FSMBot.FsmState.AttackTarget && _targetCar.CurrScore >= 3)
                    return;
                if (damagerCar.IsBot)
                    return;
                else
                {
                    _targetCar = damagerCar;
                    CurrenTargetType = TargetType.Car;
                    // Restarts the attack time limit for the new target.
                    _attackTargetTimestamp = Time.time;
                    _fsm.ProcessEvent(FSMBot.FsmEvent.on_damage);
                }
            }
        }

        public Team Team => this._carScript.Team;

        private void OnDestroy()
        {
            Bots.Remove(this);
            _damageable.OnBirth -= OnRespawn;
            _damageable.OnDamage -= OnDamage;
            _fsm.OnEnterState -= OnChangeState;
            Damageable.OnSomebodyDied -= OnSomebodyDied;
            if (grabPointsGameMode != null)
            {
                grabPointsGameMode.OnCountdownStart -= OnCountdownStarted;
            }

            if (_targetDummy != null && _targetDummy.gameObject != null)
            {
                Destroy(_targetDummy.gameObject);
            }
        }

        public struct RatedTarget
        {
            public Transform target;
            public float rank;
        }

        public enum TargetType
        {
            Undefined = 0,
            Car = 1,
            Barrel = 2,
            RandomPoint = 3,
        }

        /// <summary>
        /// Reused and cleared on each GetPriorityTarget call instead of being reallocated.
        /// </summary>
        private List<RatedTarget> ratedTargets = new List<RatedTarget>(10);

        /// <summary>
        /// Ranks eligible enemy cars and, while neither team has reached a team score of 10, each
        /// active pickup, then takes the lowest rank. A car result sets _targetCar and raises
        /// attack; a pickup sets _targetBarrel and raises collect. With nothing to rank it returns
        /// null and raises nothing.
        /// </summary>
        private Transform GetPriorityTarget()
        {
            //if we watching for player battle in semi-survival mode
            if (OverrideTransform != null)
            {
                CurrPriorityTransform = OverrideTransform;
                return OverrideTransform;
            }

            bool otherTeamCollectedAllBarrels = OtherTeamCollectedAllBarrels();
            bool myTeamCollectedAllBarrels = MyTeamCollectedAllBarrels();         

            ratedTargets.Clear();
            for (int j = 0; j < CarScript.PlayersList.Count; j++)
            {
                CarScript enemyCar = CarScript.PlayersList[j];
                if (enemyCar.Team == Team)
                    continue;
                // Skipping the current target means a re-chosen attack moves to a different car
                // when any other car qualifies.
                if (enemyCar == _targetCar)
                    continue;
                if (!enemyCar.damageable.isAlive)
                    continue;
                if (enemyCar.IsInvisible)
                    continue;
                // Cars still inside their force field are not targeted.
                if (!enemyCar.LeavedFromForceField)
                    continue;
                if (otherTeamCollectedAllBarrels)
                {
                    // Once the enemy team has 10 or more, only enemy cars that carry score are
                    // worth attacking.
                    if (enemyCar.CurrScore == 0)
                        continue;
                }

                if (CarScript.Player == enemyCar)
                {
                    // A novice player below 0.75 health is left alone.
                    if (_expModule.IsNoob && CarScript.Player.damageable.Health < 0.75f)
                        continue;
                }

                var score = _scoreboard.GetScore(UnitIdUtils.GetUnitId(enemyCar.ViewId));
                
                // Dividing by the car's score favours high scorers: a priority value of 60 ranks
                // 20 at score 3 but 60 at score 1.
                var rank = GetPriorityValue(enemyCar.transform.position) / score;

                ratedTargets.Add(new RatedTarget()
                {
                    target = enemyCar.transform,
                    rank = rank
                });
            }

            //if other team collect all barrels then bots needn't to collect barrels. They only attack enemy team
            if (!otherTeamCollectedAllBarrels && !myTeamCollectedAllBarrels)
            {
                Team enemyTeam = Team == Team.A ? Team.B : Team.A;
                var enemyTeamScore = _scoreboard.GetTeamScore(enemyTeam);
    
                foreach (PickupItem pickUpItem in PickupItem.AllPickupItems)
                {
                    if (!pickUpItem.gameObject.activeSelf)
                        continue;
                    // The divisor shrinks as the enemy score grows relative to the pickups left.
                    // With enemy score 0 and 4 pickups it is 3 - (-4)/4 = 4, so a priority value
                    // of 24 ranks 6; with score 6 it is 2.5, ranking 9.6.
                    var rank = GetPriorityValue(pickUpItem.transform.position) / (3f - (enemyTeamScore - PickupItem.AllPickupItems.Count) / 4f);
                    ratedTargets.Add(new RatedTarget()
                    {
                        target = pickUpItem.transform,
                        rank = rank
                    });
                }
            }

            if (ratedTargets.Count == 0)
                return null;

            // OrderBy is stable, so on equal ranks cars, added first, win over pickups.
            var minRankTarget = ratedTargets.OrderBy(t => t.rank).First();
            var result = minRankTarget.target;
            CurrPriorityTransform = result;
            var car = result.GetComponent<CarScript>();
            if (car != null)
            {
                CurrenTargetType = TargetType.Car;
                _targetCar = car;
                _attackTargetTimestamp = Time.time;
                _fsm.ProcessEvent(FSMBot.FsmEvent.attack);
            }

            var pickupItem = result.GetComponent<PickupItem>();
            if (pickupItem != null)
            {
                CurrenTargetType = TargetType.Barrel;
                _targetBarrel = pickupItem;
                _fsm.ProcessEvent(FSMBot.FsmEvent.collect);
            }
            return result;
        }

        private bool OtherTeamCollectedAllBarrels()
        {
            // Any team other than A has A as its enemy.
            Team enemyTeam = Team == Team.A ? Team.B : Team.A;
            var enemyTeamScore = _scoreboard.GetTeamScore(enemyTeam);
            return enemyTeamScore >= 10;
        }

        private bool MyTeamCollectedAllBarrels()
        {
            return _scoreboard.GetTeamScore(Team) >= 10;
        }
        
        private bool AnyBotHasThisTarget(Transform tr)
        {
            for (int i = 0; i < Bots.Count; i++)
            {
                BotBrain bot = Bots[i];
                if (bot.Team != Team) continue;
                if (bot.CurrPriorityTransform == tr) return true;
            }

            return false;
        }

        private float GetPriorityValue(Vector3 position)
        {
            // Lower values mean more attractive. The angle term, |sin(angle/2) + 1| * 12, stays
            // between 0 and 24. The distance term grows with height difference and shrinks with
            // speed, clamped to at least 1: 40 units away on level ground at speed 10 gives 4, and
            // a height difference of 2 makes it 12.
            return Mathf.Abs(Mathf.Sin(_vehicleBotInput.GetAngleToTarget(position) / 2f) + 1f) * 12f + 
                   Vector3.Distance(transform.position, position) * (1f + Mathf.Abs(transform.position.y - position.y)) /
                   Mathf.Clamp(_carScript._vehicleController.speed,1f,float.MaxValue);
        }

        private void Update()
        {
            if (GameModePicker.GameMode == GameMode.Unknown)
                return;
            if (!_carScript.photonView.isMine) return;
            if (!_carScript.damageable.isAlive)
                return;
            // Until the car has left the force field, the path target is parked at the world
            // origin and the FSM does not advance.
            if (!_carScript.LeavedFromForceField)
            {
                _targetDummy.position = new Vector3(0, 0, 0);
            }
            else
            {
                UpdateFSM();
            }
        }
    }
}
