/*
 * Tracks a networked car's hit points and barrier, and drives its damage, healing, regeneration,
 * forces, burning and death over Photon. Local hits and burning ticks build up in an accumulator
 * that Update sends as one RemoteApplyDamage RPC once it passes a threshold. Every client receives
 * that RPC, but only the owner sends the death RPC when hit points reach zero. RegisterDeath
 * records stats, plays the explosion and later fires OnDestroyObject. Barrier and hit points are
 * streamed from the owner, and for the main player a sorted list of enemy attackers holds
 * direction and recent damage.
 */
using Photon;

using DraviBex.Localization;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityDI;

using UnityEngine;

using TestPlugins.DesertWars.Protobuff;

using DarkTonic.MasterAudio;

using DraviBex.SharedLogic;

using Random = UnityEngine.Random;

namespace DesertWars {

    public class Damageable : PunBehaviour {
        /// <summary>
        /// Set false once death is decided and back to true by ResetAfterDeath; it keeps the death
        /// RPC from being sent twice.
        /// </summary>
        [NonSerialized]
        public bool isAlive = true;

        public BoxCollider hitBox;

        [SerializeField]
        public float hitpoints = 100;

        public float maxHitpoints = 100;

        [SerializeField] public Rigidbody _rigidbody;

        [SerializeField]
        private UnityEngine.MonoBehaviour[] _componentsToDestroy;

        [SerializeField]
        private UnityEngine.MonoBehaviour[] _componentsToDisable;

        [SerializeField]
        private ParticleSystem _deathEffect;

        [SerializeField]
        private AudioSource _explosionSound;

        [SerializeField]
        private PhotonView _photonView;

        [SerializeField]
        private CarGravityController _carGravityController;

        public DestroyerBomb DestroyerBomb;

        /// <summary>
        /// Events start as empty delegates so they can be invoked without null checks.
        /// </summary>
        public Action<int> OnDeath = i => { };

        public Action OnBirth = () => { };

        public Action OnDestroyObject = () => { };

        public Action<int, float /*damage*/> OnDamage = (damagerViewId, damageAmount) => { };

        public Action OnRegenerate = () => { };

        public Action<int, float /*heal*/> OnHeal = (healerViewId, healValue) => { };

        /// <summary>
        /// Static, so it fires for any car's death.
        /// </summary>
        public static Action OnSomebodyDied = () => { };

        /// <summary>
        /// Damage waiting to be sent; Update sends it once it exceeds _minDamageToSend (6).
        /// </summary>
        private float _accumulatedDamage = 0;
        private float _minDamageToSend = 6;

        private float _regenPerSecond = 5;
        private float _regenCooldown = 2;
        /// <summary>
        /// Absorbs damage before hit points do; RemoteAddBarrier caps it.
        /// </summary>
        public float barierPoints;
        private Coroutine _regenCoroutine;

        private CarScript _owner;

        /// <summary>
        /// Fraction of full health in 0..1; for example, 30 of 120 gives 0.25.
        /// </summary>
        public float Health {
            get { return Mathf.Clamp01 (hitpoints / maxHitpoints); }
        }

        private Rigidbody _rb;
        private DateTime _spawnTime;
        /// <summary>
        /// Regeneration built up within the current second as a fraction of max hit points, reset
        /// each time the whole-second amount is added.
        /// </summary>
        public float HealthRegenAmount;

        private void Start () {
            // Injects the [Dependency] fields declared below.
            ContainerHolder.Container.BuildUp (this);

            _rb = GetComponent<Rigidbody>();
            _owner = GetComponent<CarScript>();

            // Only the owning client, or debug mode, runs regeneration, because the owner's hit
            // points are the ones streamed to the others.
            if ((photonView.isMine || CarScript.DebugMode) ) {
                ResetRegeneration ();
            }

            // The spawn time feeds the lifetime reported in death statistics.
            _spawnTime = DateTime.UtcNow;
        }

        [Dependency] private BattleResultsCollector _battleResultsCollector;
        [Dependency] private ExperienceModule _expModule;
        [Dependency] private CarsAbilitiesSettings _abilitiesSettings;
        [Dependency] private HUD _hud;
        [Dependency] private ScoreboardStateHolder _scoreboardStateHolder;
        [Dependency] private LocalizationData _localizationData;
        [Dependency] private GrabPointsGameMode _gameMode;

        private DamagerInfoComparer diComparer = new DamagerInfoComparer();
        public List<DamagerInfo> damagerInfos = new List<DamagerInfo>(3);

        private CarUpgradeDef _upgradeDef;

        /// <summary>
        /// Refills health and sets regen settings from the upgrade. It must be called before
        /// ResetAfterDeath and the heal methods, which read _upgradeDef.
        /// </summary>
        public void ApplyUpgrade (CarUpgradeDef upgradeDef) {
            _upgradeDef = upgradeDef;
            hitpoints = upgradeDef.HitPoints;
            maxHitpoints = upgradeDef.HitPoints;
            _regenPerSecond = upgradeDef.RegenPerSecond;
            _regenCooldown = upgradeDef.RegenCooldown;
        }

        /// <summary>
        /// Clears burning, refills health through the stored upgrade, stops all motion and restarts
        /// the lifetime clock before OnBirth listeners run.
        /// </summary>
        public void ResetAfterDeath () {
            _dotsInfo.Clear();
            ApplyUpgrade (_upgradeDef);

            isAlive = true;
            _deathEffect.Stop();
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.angularVelocity = Vector3.zero;
            _spawnTime = DateTime.UtcNow;

            OnBirth.Invoke ();
        }

        /// <summary>
        /// Restarts regeneration from its cooldown; it is called on each hit, so any damage delays
        /// healing again.
        /// </summary>
        private void ResetRegeneration () {
            if (_regenCoroutine != null) {
                StopCoroutine (_regenCoroutine);
            }

            _regenCoroutine = StartCoroutine (Regenerate ());
        }

        /// <summary>
        /// Waits for the cooldown, then adds _regenPerSecond hit points every full second until
        /// health is full. Example: with 5 per second and 100 max, HealthRegenAmount climbs to 0.05
        /// over the second, then drops to 0 as 5 hit points are added.
        /// </summary>
        private IEnumerator Regenerate () {
            HealthRegenAmount = 0;
            yield return new WaitForSeconds (_regenCooldown);

            float timer = 0;

            while (hitpoints < maxHitpoints) {
                timer += Time.deltaTime;

                HealthRegenAmount += _regenPerSecond * Time.deltaTime/ maxHitpoints;

                if (timer >= 1f) {
                    
                    // Time past one second is carried over, so ticks keep a one-second rhythm.
                    timer -= 1f;
                    HealthRegenAmount = 0;
                    hitpoints = Mathf.Clamp (hitpoints + _regenPerSecond, 0, maxHitpoints);
                    OnRegenerate.Invoke ();
                    
                }

                yield return null;
            }
            HealthRegenAmount = 0;
        }

        /// <summary>
        /// Only adds to the accumulator; Update sends the amount and credits it to the last damager
        /// given here.
        /// </summary>
        public void ApplyDamage (int damagerViewId, float damageAmount) {
            _accumulatedDamage += damageAmount;
            _lastDamagerViewId = damagerViewId;
        }

        /// <summary>
        /// Sent to all clients; each instance changes health only when its view ID is the target.
        /// </summary>
        [PunRPC]
        public void RemoteApplyDamage (int damagerViewId, int targetViewId, float damageAmount) {
            if (photonView.viewID == targetViewId) {
                // For a player with IsNoob set, a hit on a car of the player's team that exceeds
                // its remaining hit points is dropped entirely.
                bool protectedFromDeath = false;
                if (_expModule.IsNoob) {
                    if (_owner.Team == CarScript.PlayerTeam) {
                        if (damageAmount > hitpoints) {
                            protectedFromDeath = true;
                        }
                    }
                }

                if (!protectedFromDeath) {
                    // Otherwise such hits are scaled by the health left; for example, 20 damage at
                    // half health becomes 10.
                    if (_expModule.IsNoob) {
                        if (_owner.Team == CarScript.PlayerTeam) {
                            damageAmount *= Health;
                        }
                    }

                    // The barrier takes the hit first. Barrier 5 and damage 12 leave barrier 0 and
                    // remove 7 hit points. If the barrier exactly equals the damage, the else
                    // branch runs and 0 reaches hit points.
                    if (barierPoints > damageAmount) {
                        barierPoints -= damageAmount;
                    }
                    else {
                        damageAmount -= barierPoints;
                        barierPoints = 0;
                        hitpoints -= damageAmount;
                        if (hitpoints < 0) {
                            hitpoints = 0;
                        }
                    }
                }
                // Any hit on the target, including a dropped one, restarts the regen cooldown.
                ResetRegeneration ();

                OnDamage.Invoke (damagerViewId, damageAmount);

                // Only the owner decides death, and clearing isAlive stops later hits from sending
                // RegisterDeath again.
                if (hitpoints == 0 && isAlive && _photonView.isMine) {
                    _dotsInfo.Clear();

                    isAlive = false;

                    _photonView.RPC (
                        "RegisterDeath", PhotonTargets.All, damagerViewId, targetViewId
                    );
                }
            }
            
            
            // On the main player's car, refreshes the attacker's entry with a direction in the
            // car's local XZ plane.
            if (_owner.IsMainPlayer) {
                for (int i = 0; i < damagerInfos.Count; i++) {
                    var di = damagerInfos[i];
                    if (di.damagerViewId == damagerViewId) {
                        var playerLookingForDamager = CarScript.GetByViewId (damagerViewId);
                        if (playerLookingForDamager != null) {
                            var damagerDir = playerLookingForDamager.transform.position - transform.position;
                            damagerDir.y = 0;
                            damagerDir = transform.InverseTransformDirection (damagerDir);

                            Vector2 flatDamagerDir = new Vector2 (damagerDir.x, damagerDir.z);
                            di.dir = flatDamagerDir.normalized;

                            // Recent damage grows by ten times the hit's share of max hit points,
                            // capped at 1; for example, 5 damage on 100 max adds 0.5. The 2-second
                            // timer holds it before Update lets it fade.
                            di.recentDamage = di.recentDamage + (damageAmount / maxHitpoints * 10);
                            di.recentDamage = Mathf.Clamp01 (di.recentDamage);
                            di.timer = 2;
                            damagerInfos[i] = di;

                            break;
                        }
                    }
                }
                // Sorted with the largest recent damage first.
                damagerInfos.Sort (diComparer);
            }
        }

        /// <summary>
        /// Delay between the start of the explosion and the post-death cleanup.
        /// </summary>
        public const float DestroyEffectTime = 2.4f;

        /// <summary>
        /// Explodes, then destroys the whole object after the delay and fires OnDebugDeath.
        /// </summary>
        private IEnumerator DebugDestroy () {
            ShowDeathEffect ();
            yield return new WaitForSeconds (DestroyEffectTime);

            Destroy (gameObject);

            OnDebugDeath.Invoke ();
        }

        /// <summary>
        /// Runs on every client. The killer's client counts a kill, the victim's owner reports the
        /// death, and all clients play the explosion and notify listeners.
        /// </summary>
        [PunRPC]
        public void RegisterDeath (int damagerViewId, int targetViewId) {
            isAlive = false;

            if (CarScript.Player != null && CarScript.Player.ViewId == damagerViewId) {
                SharedLogicCommand.GameStatisticsModule.AddKill ();
                _battleResultsCollector.OnKill ();
            }

            // Death statistics and the server message come only from the instance that owns the
            // victim; bots skip the player death counters and the hint text.
            if (photonView.viewID == targetViewId && photonView.isMine) {
                if (!_owner.IsBot) {
                    SharedLogicCommand.GameStatisticsModule.AddDeath ();
                    _battleResultsCollector.OnDeath ();

                    if (_gameMode.CurrentState == FSMGrabPoints.FsmState.Match) {
                        _hud.SetStatusText (_localizationData.Get ("inGameHints_onDeath"));
                    }
                }

                DesertWarsClientMessage message = new DesertWarsClientMessage {
                    RegisterDeath = new RegisterDeath {
                        KillerId = damagerViewId,
                        VictimId = targetViewId
                    }
                };

                PhotonServerInterface.SendMessageToServer (message);
                
                // The scoreboard key is the Photon player ID for a person and the view ID for a
                // bot.
                int id = 0;
                if (!_owner.IsBot) {
                    id = PhotonNetwork.player.ID;
                } else {
                    id = _photonView.viewID;
                }
                
                // Lifetime is whole seconds since the last spawn or reset.
                GameStatistics.OnDeath (
                    _upgradeDef.ItemId, _owner.weaponController.weaponDef.Id, (int)(DateTime.UtcNow - _spawnTime).TotalSeconds, _scoreboardStateHolder.GetScore (id), PhotonNetwork.room.CustomProperties[ "Guid" ] as string
                );
            }
            // Kill statistics also carry the distance between the victim and the local player.
            if (CarScript.Player != null && CarScript.Player.photonView.viewID == damagerViewId) {
                var playerDistanceToEnemy = (transform.position - CarScript.Player.transform.position).magnitude;
                GameStatistics.OnKill(
                    CarScript.Player.damageable._upgradeDef.ItemId, CarScript.Player.weaponController.weaponDef.Id, CarScript.Player.damageable._upgradeDef.Level, CarScript.Player.weaponController.weaponUpgradeDef.Level, SceneManagerExtensions.CurrentSceneName, _owner.IsBot,
                    playerDistanceToEnemy, _owner._upgradeDef.ItemId, PhotonNetwork.room.CustomProperties[ "Guid" ] as string
                );
            }

            // A Destroyer leaves a bomb one unit above its position that deals max hit points
            // times PctHealthBombDamage; for example, 100 and 0.5 give 50.
            if (_owner.CarType == CarType.Destroyer) {
                DestroyerBomb bomb = Instantiate (DestroyerBomb, transform.position + Vector3.up, Quaternion.identity);
                DestroyerBomb script = bomb.GetComponent<DestroyerBomb> ();
                script.StartCountDown (_owner);
                script.Damage = maxHitpoints * _abilitiesSettings.PctHealthBombDamage;
            }

					_dotsInfo.Clear();
            OnDeath.Invoke (damagerViewId);

            OnSomebodyDied.Invoke ();

            _hud.OnKill (damagerViewId, targetViewId);

            StartCoroutine (DestroyWithEffect ());

        }

        /// <summary>
        /// After the explosion delay, stops the car's motion; only the owner fires OnDestroyObject.
        /// </summary>
        private IEnumerator DestroyWithEffect () {
            
            ShowDeathEffect ();
            yield return new WaitForSeconds (DestroyEffectTime);

            StopCoroutine(StopRotation());
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.angularVelocity = Vector3.zero;

            if (photonView.isMine) {
                OnDestroyObject.Invoke ();
            }
        }
        /// <summary>
        /// Throws the car upward at 9 units per second with gravity on, then one frame later swaps
        /// its spin for a random one.
        /// </summary>
        [ContextMenu ("DeathEffect")]
        private void ShowDeathEffect () {
            MasterAudio.PlaySound3DAtVector3 ("CarExplosion", transform.position);
            _rigidbody.useGravity = true;
            _rigidbody.velocity += Vector3.up * 9f;
            StartCoroutine(StopRotation());
            _deathEffect.Play(true);            
        }

        /// <summary>
        /// Clears the spin one frame later, then adds a random velocity-change torque of magnitude
        /// 2.5.
        /// </summary>
        private IEnumerator StopRotation() {
            yield return null;
            _rigidbody.angularVelocity = Vector2.zero;
            _rigidbody.AddTorque(UnityEngine.Random.onUnitSphere * 2.5f, ForceMode.VelocityChange);
        }

        /// <summary>
        /// The writing side sends barrier then hit points, and readers take them in the same order,
        /// so changing one side needs the other changed too.
        /// </summary>
        public void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
            if (stream.isReading) {
                barierPoints = (float) stream.ReceiveNext ();
                hitpoints = (float) stream.ReceiveNext ();
            } else {
                stream.SendNext (barierPoints);
                stream.SendNext (hitpoints);
            }
        }

        [SerializeField]
        private ForceMode _forceMode = ForceMode.Impulse;

        [SerializeField]
        private float koefOfForce = 250f;

        /// <summary>
        /// Only the target applies the force, scaled by koefOfForce (250); a force of length 2
        /// becomes 500.
        /// </summary>
        [PunRPC]
        public void RemoteAddForceAtPosition (int targetID, Vector3 force, Vector3 hitPosition) {
            if (_photonView.viewID == targetID) {
                _rb.AddForceAtPosition(force * koefOfForce, hitPosition, _forceMode);
            }
        }

        /// <summary>
        /// Heals only the target and only when below max, capped at the upgrade's HitPoints, and
        /// reports the amount actually gained to OnHeal.
        /// </summary>
        [PunRPC]
        public void RemoteHeal (int healerViewId, int targetId, float healValue) {
            if (_photonView.viewID == targetId) {
                if (hitpoints < maxHitpoints) {
                    float newHitpoints = Mathf.Clamp (hitpoints + healValue, healValue, _upgradeDef.HitPoints);

                    var healed = newHitpoints - hitpoints;
                    hitpoints = newHitpoints;

                    OnHeal.Invoke (healerViewId, healed);
                }
            }
        }

        /// <summary>
        /// The barrier is capped at max hit points times PctHealthMaxBarrier, rounded; for example,
        /// 100 and 0.3 give 30. OnHeal gets the requested amount, not what was kept.
        /// </summary>
        [PunRPC]
        public void RemoteAddBarrier (int targetId, float amount) {
            float maxBarrier = Mathf.RoundToInt(maxHitpoints * _abilitiesSettings.PctHealthMaxBarrier);
            barierPoints += amount;
            barierPoints = Mathf.Clamp(barierPoints, 0, maxBarrier);
            OnHeal.Invoke (targetId, amount);
        }

        /// <summary>
        /// Debug mode heals locally; otherwise RemoteHeal goes to all clients so each copy updates.
        /// </summary>
        public void Heal (int healerViewId, float healValue) {

            if (CarScript.DebugMode) {
                if (hitpoints < maxHitpoints) {
                    float newHitpoints = Mathf.Clamp (hitpoints + healValue, healValue, _upgradeDef.HitPoints);

                    var healed = newHitpoints - hitpoints;
                    hitpoints = newHitpoints;

                    OnHeal.Invoke (healerViewId, healed);
                }
            } else {
                _photonView.RPC (
                "RemoteHeal", PhotonTargets.All, healerViewId, _photonView.viewID, healValue
            );
            }
           
            
        }

        [PunRPC]
        public void RemoteAddExplosionForce (int targetID, float force, Vector3 position, float radius) {
            if (_photonView.viewID == targetID) {
                _rb.AddExplosionForce (force, position, radius, 2.0F, ForceMode.Impulse);
            }
        }

        /// <summary>
        /// Debug mode applies the physics locally; otherwise every client applies it to its copy
        /// through the RPC.
        /// </summary>
        public void AddForceAtPosition (Vector3 force, Vector3 hitPosition) {
            if (CarScript.DebugMode) {
                _rb.AddForceAtPosition(force * koefOfForce, hitPosition, _forceMode);   
            } else {
                _photonView.RPC (
                    "RemoteAddForceAtPosition", PhotonTargets.All, _photonView.viewID, force, hitPosition
                );
            }
        }

        /// <summary>
        /// Routed like AddForceAtPosition; the explosion uses an upward modifier of 2 and no
        /// koefOfForce scaling.
        /// </summary>
        public void AddExplosionForce (float force, Vector3 position, float radius) {
            if (CarScript.DebugMode) {
                _rb.AddExplosionForce (force, position, radius, 2.0F, ForceMode.Impulse);  
            } else {
                _photonView.RPC (
                    "RemoteAddExplosionForce", PhotonTargets.All, _photonView.viewID, force, position, radius
                );
            }
            
        }

        private List<DOTInfo> _dotsInfo = new List<DOTInfo> ();

        /// <summary>
        /// Broadcasts the burn; only the target's owning client records it.
        /// </summary>
        public void ApplyDOT (int damagerViewId, float dmgPerSec, float dmgTime) {
            _photonView.RPC (
                "RemoteApplyDot", PhotonTargets.All, damagerViewId, _photonView.viewID, dmgPerSec, dmgTime
            );
        }

        [PunRPC]
        private void RemoteApplyDot (int damagerViewId, int targetViewId, float dmgPerSec, float dmgTime) {
            if (_photonView.isMine) {
                if (_photonView.viewID == targetViewId) {
                    bool repeatDot = false;
                    // A repeat burn from the same attacker refreshes its rate and time instead of
                    // stacking, while a new attacker adds a Burning effect.
                    for (int i = 0; i < _dotsInfo.Count; i++) {
                        var dot = _dotsInfo[ i ];
                        if (dot.DamagerViewId == damagerViewId) {
                            dot.DmgPerSec = dmgPerSec;
                            dot.DmgTime = dmgTime;
                            dot.DmgDuration = dmgTime;
                            repeatDot = true;
                            break;
                        }
                    }
                    if (!repeatDot) {
                        var effect = _owner.AddEffect(EffectType.Burning);
                        _dotsInfo.Add(new DOTInfo {
                            DamagerViewId = damagerViewId,
                            DmgPerSec = dmgPerSec,
                            DmgTime = dmgTime,
                            DmgDuration = dmgTime,
                            effect = effect
                        });    
                    }
                    
                }
            }
        }

        /// <summary>
        /// One active burn: damage rate, time left, full duration used for the effect's progress,
        /// and its visual effect.
        /// </summary>
        class DOTInfo {
            public int DamagerViewId;
            public float DmgPerSec;
            public float DmgTime;
            public float DmgDuration;

            public Effect effect;
        }

        private float _damageAggregatorTimer;
        private int _lastDamagerViewId;

        public Action OnDebugDeath = () => { };

        public void Update () {
            if (photonView.isMine || CarScript.DebugMode) {
                // Burns tick into the same accumulator as direct hits. Progress is time left over
                // duration, and expired burns are removed with their effect, with i stepped back
                // so the next entry is not skipped.
                for (int i = 0; i < _dotsInfo.Count; i++) {
                    var di = _dotsInfo[ i ];
                    ApplyDamage (di.DamagerViewId, di.DmgPerSec * Time.deltaTime);
                    _dotsInfo[ i ].DmgTime -= Time.deltaTime;
                    _dotsInfo[i].effect.progress = _dotsInfo[i].DmgTime / _dotsInfo[i].DmgDuration;
                    if (di.DmgTime <= 0) {
                        _owner.RemoveEffect (_dotsInfo[i].effect);
                        _dotsInfo.RemoveAt (i);
                        i--;
                    }
                }
            }

            // Sends one combined RPC once more than 6 damage has built up, credited to the last
            // damager. For example, a burn of 2 per second alone sends after just over 3 seconds.
            if (_accumulatedDamage > _minDamageToSend && _damageAggregatorTimer >= 0) {
                
                _photonView.RPC (
                    "RemoteApplyDamage", PhotonTargets.All, _lastDamagerViewId, _photonView.viewID, _accumulatedDamage
                );
                _accumulatedDamage = 0;
                _damageAggregatorTimer = 0;
            }

            if (_accumulatedDamage > 0) {
                _damageAggregatorTimer += Time.deltaTime;
            }

            // Adds an entry for each enemy not yet listed; entries are not removed here.
            if (_owner.IsMainPlayer) {
                for (int i = 0; i < CarScript.PlayersList.Count; i++) {
                    var player = CarScript.PlayersList[i];
                    if (player.Team == CarScript.PlayerTeam) continue;

                    bool playerNotPresent = true;
                    foreach (var damagerInfo in damagerInfos) {
                        if (damagerInfo.damagerViewId == player.photonView.viewID) {
                            playerNotPresent = false;
                            break;
                        }
                    }

                    if (!playerNotPresent) continue;
                    damagerInfos.Add(new DamagerInfo {
                        damagerViewId = player.PhotonView.viewID
                    });

                    
                }
                // Recent damage holds while its timer runs, then fades each frame by Lerp and
                // snaps to 0 below 0.1; the direction is refreshed while the attacker can be
                // found.
                for (int i = 0; i < damagerInfos.Count; i++) {
                    var di = damagerInfos[i];
                    if (di.timer > 0) {
                        di.timer -= Time.deltaTime;
                    } else {
                        if (di.recentDamage > 0.1f) {
                            di.recentDamage = Mathf.Lerp (di.recentDamage, 0, Time.deltaTime);

                        } else {
                            di.recentDamage = 0;
                        }
                    }
                    var playerLookingForDamager = CarScript.GetByViewId (di.damagerViewId);
                    if (playerLookingForDamager != null) {
                        var damagerDir = playerLookingForDamager.transform.position - transform.position;
                        damagerDir.y = 0;
                        damagerDir = transform.InverseTransformDirection (damagerDir);
                    
                        Vector2 flatDamagerDir = new Vector2 (damagerDir.x, damagerDir.z);
                        di.dir = flatDamagerDir.normalized;
                    }
                    
                    damagerInfos[i] = di;
                }
            }
        }
    }
}
