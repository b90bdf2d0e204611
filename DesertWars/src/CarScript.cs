/*
 * Runs one networked vehicle in a match. It reads Photon instantiation data, applies the car,
 * weapon and upgrade definitions, places the car at its team spawn point and starts the ability
 * coroutines for its car type. Start hooks the Damageable's damage, heal, death and destroy events
 * and then sets the car up in one of three roles: the local player gets camera, input, HUD and
 * target selection, an owned bot gets a BotBrain, and a remote human car becomes a puppet with
 * physics behaviours turned off. Effects live in currentEffects, and AddEffect and RemoveEffect
 * keep the HUD and the isOnFire and isHealed flags in step; those flags go over the network in
 * OnPhotonSerializeView and are drawn in Update. A death runs OnDeath and then the ResetAfterDeath
 * coroutine, which clears effects, waits and respawns, while the static Player, PlayerTeam and
 * PlayersList are shared by every car.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Forge3D;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using UnityDI;
using DesertWars;
using DarkTonic.MasterAudio;
using EVP;
using MessagePack;
using DraviBex.Localization;
using DraviBex.UI;
using TestPlugins.DesertWars.Protobuff;
using Team = TestPlugins.DesertWars.Protobuff.Team;

/// <summary>
/// Derives from Photon.PunBehaviour, which supplies photonView and the OnPhotonInstantiate callback
/// used to receive the spawn data.
/// </summary>
public class CarScript : Photon.PunBehaviour
{
    #region Injected

    /// <summary>
    /// Fields marked Dependency are filled by ContainerHolder.Container.BuildUp, which runs in both
    /// Awake and Start.
    /// </summary>
    [Dependency]
    private BattleResultsCollector _battleResultsCollector;

    [Dependency]
    private PhotonServerInterface _photonServerInterface;

    [Dependency]
    private Definitions _definitions;

    [Dependency]
    private HUD _hud;

    [Dependency]
    private Gui _gui;

    [Dependency]
    private SpawnPoints _spawnPoints;

    [Dependency]
    private GrabPointsGameMode _grabPointsGameMode;

    [Dependency]
    private CarsModule _carsModule;

    [Dependency]
    private ScoreboardStateHolder _scoreboardStateHolder;

    [Dependency]
    private WeaponsModule _weaponsModule;

    [Dependency]
    private ExperienceModule _experienceModule;

    [Dependency]
    private LocalizationData _localizationData;
    #endregion
    
    /// <summary>
    /// Has the same type as _grabPointsGameMode; OnDeath reads its CurrentState to decide whether
    /// to show the keep-cubes hint after respawn.
    /// </summary>
    [Dependency]
    private GrabPointsGameMode _gameMode;
    
    [Header("UI")]
    [SerializeField]
    private Widget3dSpawner _healthbarSpawner;

    [SerializeField]
    private Widget3dSpawner _crosshairSpawner;

    [SerializeField]
    private Widget3dSpawner _targetFrameSpawner;

    [SerializeField]
    private Widget3dSpawner _targetMarkerSpawner;


    [Header("Damage system")]
    [SerializeField]
    public Damageable damageable;
    [SerializeField]
    private PickupDropOnDestroy _pickupDropOnDestroy;

    /// <summary>
    /// SetupSpawn resets this to false each time the car is placed at a spawn point.
    /// </summary>
    public bool LeavedFromForceField;

    [Header("Edy physics")]
    [SerializeField]
    public VehicleController _vehicleController;

    [SerializeField]
    private VehicleDamage _vehicleDamage;
    
    [SerializeField]
    private GameObject _vehicleAudio;

    [SerializeField]
    private VehicleAudio _vehicleAudioScript;

    [SerializeField]
    private Rigidbody _rigidbody;

    [SerializeField]
    private CarRestoreScript _carRestoreScript;

    [SerializeField]
    private CarGravityController _carGravityController;

    [Header("Weapons")]
    [SerializeField]
    public F3DFXController weaponController;

    [SerializeField]
    public F3DPlayerTurretController2 _weaponF3DPlayerTurretController2;

    [Header("Dependent behaviours")]
    [SerializeField]
    private MonoBehaviour[] _disableOnPuppet;

    [SerializeField]
    private WheelCollider[] _wheelColliders;

    [SerializeField]
    private PuppetWheelsController _puppetWheels;


    /// <summary>
    /// Holds a default instance until ApplyCarState replaces it with the definition for
    /// carState.UpgradeId; speed restores and the damage abilities read it later.
    /// </summary>
    [NonSerialized]
    public CarUpgradeDef _upgradeDef = new CarUpgradeDef();

    [Dependency]
    private CarsAbilitiesSettings _abilitiesSettings;
    
    /// <summary>
    /// Set in Start for the main player, and OnDestroy clears it only while it still points at this
    /// car.
    /// </summary>
    public static CarScript Player;
    /// <summary>
    /// Cars add themselves in Start, except in the Main scene, and remove themselves in OnDestroy.
    /// Lookups, aura abilities and the spectate camera all iterate over it.
    /// </summary>
    public static List<CarScript> PlayersList = new List<CarScript>();

    public static event Action<CarScript> OnCarScriptDestroyed = car => { };
    /// <summary>
    /// Copied from the main player's Team in Start. It decides the noob bot damage scaling and
    /// whether invisibility hides the car or only shows an effect.
    /// </summary>
    public static TestPlugins.DesertWars.Protobuff.Team PlayerTeam;
    public Team Team { get; set; }
    /// <summary>
    /// Reads the turret controller's selector, which Start assigns only for the main player and for
    /// bots owned by this client.
    /// </summary>
    public DesertWars.TargetSelector targetSelector{
        get
        {
            return _weaponF3DPlayerTurretController2.TargetSelector;
        }
    }
    public PhotonView PhotonView;
    public Projector ShadowProjector;

    private List<Renderer> _disabledRenderers = new System.Collections.Generic.List<Renderer>();
    private HealthBar _healthbar;
    private bool _isBot;

    /// <summary>
    /// These caches start at minimum values so the first UpdateHealthBar call always pushes every
    /// value; after that, only changed values are pushed.
    /// </summary>
    private float _lastRelativeHealthValue = float.MinValue;
    private float _lastBarrierValue = float.MinValue;
    private int _lastHealthValue = int.MinValue;
    private int _lastMaxHealth = int.MinValue;

    private BodyChanger _bodyChanger;
    
    [Header("Effects")]
    public AuraEffect aura;
    public List<Effect> currentEffects = new List<Effect>();

    public Transform burnPoint;
    public GameObject burnEffectPrefab;
    public GameObject healEffectPrefab;

    private GameObject fire;
    private GameObject heal;
    
    private VehicleCameraController camController;

    public static bool DebugMode = false;
    /// <summary>
    /// Maps a healer's view ID to the Repair effect that healer triggered. toRemove gathers keys in
    /// Update because the dictionary cannot be changed while foreach walks it.
    /// </summary>
    private Dictionary<int, Effect> healEffects = new Dictionary<int, Effect>();
    private List<int> toRemove = new List<int>();
    private int _spawnPointIndex;
    private CarType _carType;
    private bool _isInvisible;
    private bool wasShadowCasterEnabled;

    private CarFlaresScript _carFlares;
    /// <summary>
    /// Seconds shown on the respawn screen and passed to ResetAfterDeath after a death.
    /// </summary>
    private const int ResetAfterDeathTime = 7;
    private Coroutine _resetAfterDeath;
    /// <summary>
    /// Raised by OnPickUp and overwritten with the scoreboard's item count in OnScoreboardUpdated.
    /// </summary>
    public int CurrScore;

    private void Awake()
    {
        // Building up here means the dependency fields are already set when spawn data is applied,
        // before Start runs its own BuildUp.
        ContainerHolder.Container.BuildUp(this);
        _bodyChanger = this.GetComponent<BodyChanger>();
    }

    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        base.OnPhotonInstantiate(info);
        Debug.LogWarning("OnPhotonInstantiate carscript");
        // Expected layout: [0] MessagePack bytes of a CarState, [1] Team, [2] spawn point index,
        // [3] bot flag. The casts throw if the sender used other types or another order.
        var initData = PhotonView.instantiationData;
        var bytes = (byte[]) initData[0];
        var carState = MessagePackSerializer.Deserialize<CarState>(bytes);
        SpawnCar(carState, (Team) initData[1], (int) initData[2], (bool) initData[3]);
    }

    public void SpawnCar(CarState carState, Team team, int spawnPointIndex, bool isBot)
    {
        // The spawn index and team must be set before SetupSpawn, and _isBot before ApplyCarState,
        // because the noob scaling and IsMainPlayer read it.
        _spawnPointIndex = spawnPointIndex;
        this.Team = team;
        _isBot = isBot;
        if (_isBot)
        {
            this.name = "BOT_" + photonView.viewID;
        }
        // Applies the body visuals first, then the gameplay stats and abilities.
        _bodyChanger.ApplyCarState(carState);    
        ApplyCarState(carState);
        SetupSpawn();
    }

    private void SetupSpawn()
    {
        // Also runs as the Damageable OnDestroyObject handler and at the end of both reset
        // coroutines. Zeroing the inputs stops a respawned car from carrying over throttle, brake
        // or steering.
        var spawnpoint = _spawnPoints.GetSpawnPoint(Team, _spawnPointIndex);
        this.transform.position = spawnpoint.position;
        this.transform.rotation = spawnpoint.rotation;
        _vehicleController.throttleInput = 0.0f;
        _vehicleController.brakeInput = 0.0f;
        _vehicleController.steerInput = 0f;
        _spawnPoints.SetupIgnoreCollision(gameObject, Team);
        LeavedFromForceField = false;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Both sides must use the same order: isOnFire first, then isHealed.
        if (stream.isReading)
        {
            isOnFire = (bool) stream.ReceiveNext();
            isHealed = (bool) stream.ReceiveNext();
        }
        else
        {
            stream.SendNext(isOnFire);
            stream.SendNext(isHealed);
        }
    }

    public CarType CarType
    {
        get
        {
            return _carType;
        }
    }

    public void ApplyCarState(CarState carState)
    {
        // Resolving these three here makes ApplyCarState usable on an instance even when its
        // injected fields have not been built up.
        _definitions = ContainerHolder.Container.Resolve<Definitions>();
        _weaponsModule = ContainerHolder.Container.Resolve<WeaponsModule>();
        _carsModule = ContainerHolder.Container.Resolve<CarsModule>();

        // Dictionary indexers throw KeyNotFoundException for an ID that is not defined.
        var weaponDef = _definitions.WeaponDefDict[carState.MainWeaponId];
        weaponController.weaponDef = weaponDef;
        weaponController.OwnerCar = this;

        // A null or empty upgrade ID falls back to the weapon's first upgrade from WeaponsModule.
        var weaponUpgradeDef = string.IsNullOrEmpty(carState.MainWeaponUpgradeId) ?
            _weaponsModule.GetFirstUpgrade(carState.MainWeaponId) : _definitions.WeaponUpgradeDefDict[carState.MainWeaponUpgradeId];
        // A mismatch is only logged, and the upgrade is applied anyway.
        if (weaponUpgradeDef.ItemId != weaponDef.Id)
        {
            Debug.LogError("WeaponUpgradeDef and WeaponDef arent't compatible! " + weaponUpgradeDef.ItemId + " " + weaponDef.Id);
        }
        weaponController.weaponUpgradeDef = weaponUpgradeDef;
        // The magazine starts full, at the upgrade's Ammo count.
        weaponController.ammo = weaponUpgradeDef.Ammo;
        
        _weaponF3DPlayerTurretController2.weapon = weaponUpgradeDef;

        if (!_definitions.CarUpgradeDefDict.ContainsKey(carState.UpgradeId))
        {
            Debug.LogError(name + " upgrade def not found " + carState.UpgradeId);
        }
        _upgradeDef = _definitions.CarUpgradeDefDict[carState.UpgradeId];

        CarDef carDef = _definitions.CarDefDict[carState.CarId];
        
        weaponController.DamageKoeff = _upgradeDef.DamageKoeff;

        // Against a noob player, allied bots hit harder and enemy bots softer. For example, a
        // factor of 1.0 becomes 1.5 for a bot on PlayerTeam and about 0.667 for an enemy bot.
        if (_isBot && _experienceModule.IsNoob)
        {
            if (Team == PlayerTeam)
            {
                weaponController.DamageKoeff *= 1.5f;
            }
            else
            {
                weaponController.DamageKoeff /= 1.5f;
            }
        }

        damageable.ApplyUpgrade(_upgradeDef);
        
        _vehicleController.ApplyCarState(carDef, _upgradeDef);

        // CarType.GetType() is the enum type here, so CarId must match a CarType member name
        // exactly or Enum.Parse throws ArgumentException.
        _carType = (CarType) Enum.Parse(CarType.GetType(), carState.CarId);

        if (IsMainPlayer)
        {
            CameraSpeedEffects.maxSpeedForward = _upgradeDef.MaxSpeedForward;
        }

        // The Police, Ambulance and Boombox cases below call aura without a null check, so those
        // prefabs need an AuraEffect child; Police needs it to be a MagnetAuraEffect.
        aura = GetComponentInChildren<AuraEffect>();

        if (aura != null)
        {
            aura.SetAuraEnabled(false);
        }

        // In the Main scene only stats and visuals are applied; no ability coroutines start, and
        // Start disables the script there.
        if (SceneManager.GetActiveScene().name == "Main")
        {
            return;
        }

        // Abilities start only on the instance this client owns, which is the local player or a
        // bot it controls.
        if (PhotonView.isMine)
        {
            switch (CarType)
            {
                case CarType.Sedan:
                    StartCoroutine(IncreaseSpeedOnStart());
                    break;
                case CarType.Police:
                    StartCoroutine(GrabBarrelFromDistance());
                    AddEffect(EffectType.ActiveMagnet);
                    aura.SetAuraEnabled(true);
                    aura.SetAuraRadius(_abilitiesSettings.MagnetRadius);
                    (aura as MagnetAuraEffect).SetPickableIsNear(false);
                    break;
                case CarType.Ambulance:
                    StartCoroutine(RegenFriends());
                    AddEffect(EffectType.Heal);
                    aura.SetAuraEnabled(true);
                    aura.SetAuraRadius(_abilitiesSettings.HealerRegenRadius);

                    break;
                case CarType.Ferrari:
                    StartCoroutine(IncreaseDamageOnFullHp());
                    break;
                // The Hummer gets an Invisible effect shown at full progress in its cooldown
                // state. The visibility coroutine below runs only for the MiniCooper.
                case CarType.Hummer:
                    Effect effect = AddEffect(EffectType.Invisible);
                    effect.isCooldown = true;
                    effect.progress = 1f;
                    break;
                case CarType.Snowmobile:
                    AddEffect(EffectType.SlowImmunity);
                    break;
                case CarType.Destroyer:
                    AddEffect(EffectType.StrongArmor);
                    break;
                case CarType.Swordfish:
                    AddEffect(EffectType.StrongGun);
                    break;
                case CarType.Boombox:
                    AddEffect(EffectType.Silence);
                    aura.SetAuraEnabled(true);
                    aura.SetAuraRadius(_abilitiesSettings.BoomBoxRadius);
                    break;
                case CarType.Armored:
                    AddEffect(EffectType.Barrier);
                    break;
                case CarType.RollsRoyce:
                    StartCoroutine(IncreaseDamageOnLowHp());
                    break;
            }
            // Every owned car outside the Main scene keeps checking for nearby enemy Golf cars.
            StartCoroutine(CheckForBoomboxNear());
        }

        // Runs on every client, not only on the owner, because each client hides or shows the
        // car's renderers locally.
        if (CarType == CarType.MiniCooper)
        {
            StartCoroutine(CheckForVisibility());
        }
    }

    public Effect GetEffect(EffectType effectType)
    {
        // Returns the first effect of that type, or null when there is none.
        return currentEffects.FirstOrDefault(e => e.type == effectType);
    }

    public Effect AddEffect(EffectType effectType)
    {
        var effect = new Effect(effectType);
        return AddEffect(effect);
    }

    /// <summary>
    /// The same instance can be added more than once. Fire plays a sound on each add and sets
    /// isOnFire; only the main player's effects reach the HUD.
    /// </summary>
    public Effect AddEffect(Effect effect)
    {
        currentEffects.Add(effect);

        switch (effect.type)
        {
            case EffectType.Fire:
                MasterAudio.PlaySound3DAtVector3("Fire", transform.position);
                isOnFire = true;
                break;
            case EffectType.Repair:
                isHealed = true;
                break;
        }
        if (IsMainPlayer)
        {
            _hud.AddEffect(effect);
        }
        return effect;
    }

    public void RemoveEffect(Effect effect)
    {
        // Removes one occurrence. A flag is cleared only when no other effect of the same type is
        // left; with Repair effects from two healers, isHealed stays true until both are removed.
        currentEffects.Remove(effect);

        switch (effect.type)
        {
            case EffectType.Fire:
                if (currentEffects.All(e => e.type != effect.type))
                {
                    isOnFire = false;
                }
                break;
            case EffectType.Repair:
                if (currentEffects.All(e => e.type != effect.type))
                {
                    isHealed = false;
                }

                break;
        }

        if (IsMainPlayer)
        {
            _hud.RemoveEffect(effect);
        }
    }

    /// <summary>
    /// Each frame while alive, pulls every pickup within MagnetRadius and within 4 units of height
    /// toward the car at MagnetMoveSpeed units per second, then tells the aura whether any pickup
    /// is being pulled.
    /// </summary>
    IEnumerator GrabBarrelFromDistance()
    {
        while (true)
        {
            if (!damageable.isAlive)
            {
                yield return null;
                continue;
            }
            var anyClosePickables = false;
            foreach (var pickup in PickupItem.AllPickupItems)
            {
                if (Vector3.Distance(transform.position, pickup.transform.position) < _abilitiesSettings.MagnetRadius)
                {
                    var position = transform.position;
                    if (Mathf.Abs(position.y - pickup.transform.position.y) < 4.0f)
                    {
                        pickup.transform.position = Vector3.MoveTowards(pickup.transform.position, transform.position,
                            _abilitiesSettings.MagnetMoveSpeed * Time.deltaTime);
                        anyClosePickables = true;
                    }
                }
            }

            (aura as MagnetAuraEffect).SetPickableIsNear(anyClosePickables);
            yield return null;
        }
    }

    /// <summary>
    /// A Snowmobile gains a barrier worth a share of its max hitpoints. For example, 1000 max and
    /// 0.1 gives a barrier of 100.
    /// </summary>
    public void OnPickUp()
    {
        MasterAudio.PlaySound3DAtVector3("PickUp", transform.position);

        if (CarType == CarType.Snowmobile)
        {
            damageable.RemoteAddBarrier(ViewId, Mathf.RoundToInt(damageable.maxHitpoints * _abilitiesSettings.PctHealthBarierOnPickUp));
        }

        ++CurrScore;
    }

    public bool IsInvisible
    {
        get
        {
            return _isInvisible;
        }
    }

    /// <summary>
    /// The car turns invisible after standing still in the rules: not shooting, a score of zero and
    /// alive. A single frame that breaks these resets the timer.
    /// </summary>
    IEnumerator CheckForVisibility()
    {
        var invisibleEffect = new Effect(EffectType.Invisible);
        invisibleEffect.isCooldown = true;
        // Waits 1.5 seconds before looking up the CarInvisibilityEffect child.
        yield return new WaitForSeconds(1.5f);
        var carInvisibilityEffect = GetComponentInChildren<CarInvisibilityEffect>();
        var time = 0f;
        while (true)
        {
            var setInvisible = !weaponController.IsShooting && _scoreboardStateHolder.GetScore(UnitIdUtils.GetUnitId(ViewId)) == 0 && damageable.isAlive;
            // Adding -time sets time to zero, so the countdown restarts each time a condition
            // fails.
            time += setInvisible ? Time.deltaTime : -time;
            if (time > _abilitiesSettings.InvisibilityCooldown)
            {
                time = _abilitiesSettings.InvisibilityCooldown;
            }
            // Only the owner adds the HUD effect, once half the cooldown has passed.
            if (photonView.isMine)
            {
                if (setInvisible && !currentEffects.Contains(invisibleEffect) && time > _abilitiesSettings.InvisibilityCooldown / 2)
                {
                    AddEffect(invisibleEffect);
                }
                else if (!setInvisible && !IsInvisible && currentEffects.Contains(invisibleEffect))
                {
                    RemoveEffect(invisibleEffect);
                }
            }
            // Maps the second half of the cooldown onto 0..1. With a cooldown of 4 and time 3,
            // progress is 2*(0.75-0.5) = 0.5.
            invisibleEffect.progress = Mathf.Clamp01(2f * (time / _abilitiesSettings.InvisibilityCooldown - 0.5f));
            // The exact comparison works because the clamp above sets time to exactly
            // InvisibilityCooldown.
            if (setInvisible && !IsInvisible && time == _abilitiesSettings.InvisibilityCooldown)
            {
                MasterAudio.PlaySound3DAtVector3("Invisible", transform.position);
                // Allies only see a visual effect, while enemies lose the renderers, flares,
                // health bar and shadow. Renderers that were already off are not recorded, so they
                // stay off when the car reappears.
                if (Team == PlayerTeam)
                {
                    carInvisibilityEffect.SetActive(true);
                }
                else
                {
                    foreach (var render in GetComponentsInChildren<Renderer>())
                    {
                        if (!render.enabled) continue;
                        _disabledRenderers.Add(render);
                        render.enabled = false;
                    }

                    _carFlares.gameObject.SetActive(false);
                    _healthbar.gameObject.SetActive(false);

                    var shadowCaster = GetComponentInChildren<PlanarShadowCaster>(true);
                    // Keeps the shadow caster's earlier state so the restore below puts back
                    // whatever it was.
                    wasShadowCasterEnabled = shadowCaster.enabled;
                    shadowCaster.enabled = false;
                }


                _isInvisible = true;
            }
            else if (!setInvisible && IsInvisible)
            {
                if (Team == PlayerTeam)
                {
                    // The effect is removed only on the owner, which is where it was added.
                    if (photonView.isMine)
                    {
                        RemoveEffect(invisibleEffect);
                    }
                    carInvisibilityEffect.SetActive(false);
                }
                else
                {
                    foreach (var render in _disabledRenderers)
                    {
                        render.enabled = true;
                    }

                    _disabledRenderers.Clear();
                    _carFlares.gameObject.SetActive(true);
                    _healthbar.gameObject.SetActive(true);
                    var shadowCaster = GetComponentInChildren<PlanarShadowCaster>(true);
                    shadowCaster.enabled = this.wasShadowCasterEnabled;
                }
                _isInvisible = false;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Uses one slowEffect instance, so Contains acts as an on/off flag. Entering the radius of a
    /// living enemy Golf caps both speeds once, and leaving it restores the upgrade's speeds.
    /// </summary>
    IEnumerator CheckForBoomboxNear()
    {
        var slowEffect = new Effect(EffectType.Slow);
        while (true)
        {
            var isBoomboxClose = false;
            for (int i = 0; i < PlayersList.Count; ++i)
            {
                var car = PlayersList[i];
                if (car != null && car.Team != Team && car.CarType == CarType.Golf && car.damageable.isAlive)
                {
                    if (Vector3.Distance(transform.position, car.transform.position) < _abilitiesSettings.BoomBoxRadius)
                    {
                        isBoomboxClose = true;
                        // When the car is already faster than the cap, full brake is applied.
                        if (_vehicleController.speed > _vehicleController.maxSpeedForward)
                        {
                            _vehicleController.brakeInput = 1.0f;
                        }
                        break;
                    }
                }   
            }
            if (isBoomboxClose && !currentEffects.Contains(slowEffect))
            {
                _vehicleController.maxSpeedForward = _abilitiesSettings.BommBoxMaxSpeed;
                _vehicleController.maxSpeedReverse = _abilitiesSettings.BommBoxMaxSpeed;
                AddEffect(slowEffect);
            }
            else if (!isBoomboxClose && currentEffects.Contains(slowEffect))
            {
                _vehicleController.maxSpeedForward = _upgradeDef.MaxSpeedForward;
                _vehicleController.maxSpeedReverse = _upgradeDef.MaxSpeedReverse;
                RemoveEffect(slowEffect);
            }

            yield return null;
        }
    }

    /// <summary>
    /// When hitpoints plus barrier exceed max, the barrier bar is full and health shows its share
    /// of the total. With hp 800, barrier 400 and max 1000, barrier is 1 and health about 0.667;
    /// with hp 600 and barrier 200, barrier is 0.8.
    /// </summary>
    private void UpdateHealthBar()
    {
        float health, barrier;
        float totalHealth = damageable.hitpoints + damageable.barierPoints;
        if (totalHealth > damageable.maxHitpoints)
        {
            barrier = 1;
            health = damageable.hitpoints / totalHealth;
        }
        else
        {
            barrier = totalHealth / damageable.maxHitpoints;
            health = damageable.Health;
        }

        // Without this, zero barrier would show total/max, which equals the health fraction.
        if (damageable.barierPoints == 0f)
        {
            barrier = 0;
        }

        // The displayed maximum includes the barrier and is truncated to an int.
        var newMaxHealth = (int) (damageable.barierPoints + damageable.maxHitpoints);
        var newHealthValue = (int)damageable.hitpoints;

        // The main player drives the HUD, which also gets current health; any other car drives its
        // world-space health bar, which Start creates for non-main cars only.
        if (IsMainPlayer)
        {
            if (!Mathf.Approximately(_lastRelativeHealthValue, health))
            {       
                _hud.Health = health;
                _lastRelativeHealthValue = health;
            }
        
            if (!Mathf.Approximately(_lastBarrierValue, barrier))
            {       
                _hud.Barrier = barrier;
                _lastBarrierValue = barrier;
            }

            if (_lastMaxHealth != newMaxHealth)
            {
                _hud.SetMaxHealth(newMaxHealth);
                _lastMaxHealth = newMaxHealth;
            }

            if (newHealthValue != _lastHealthValue)
            {
                _hud.SetCurrentHealth(newHealthValue);
                _lastHealthValue = newHealthValue;
            }
        }
        else
        {
            if (!Mathf.Approximately(_lastRelativeHealthValue, health))
            {       
                _healthbar.Health = health;
                _lastRelativeHealthValue = health;
            }
        
            if (!Mathf.Approximately(_lastBarrierValue, barrier))
            {       
                _healthbar.Barrier = barrier;
                _lastBarrierValue = barrier;
            }

            if (_lastMaxHealth != newMaxHealth)
            {
                _healthbar.SetMaxHealth(newMaxHealth);
                _lastMaxHealth = newMaxHealth;
            }
        }
    }

    /// <summary>
    /// The main player records damage received. For any other car, dealt damage is recorded and a
    /// hit number shown only when the main player caused it.
    /// </summary>
    void OnDamage(int damagerViewId, float damageAmount)
    {
        if (IsMainPlayer)
        {
            _battleResultsCollector.OnDamageReceived(damageAmount);
        }
        else if (Player != null && Player.ViewId == damagerViewId)
        {
            _battleResultsCollector.OnDamage(damageAmount);

            if (_healthbar && _healthbar.gameObject.activeInHierarchy)
            {
                _healthbar.ShowHit(Mathf.RoundToInt(damageAmount).ToStringFast());
            }
        }
    }

    /// <summary>
    /// Keeps one Repair effect per healer. Setting progress to -1.5 lets Update count up to 0 and
    /// remove it, so the effect lasts 1.5 seconds after that healer's most recent heal.
    /// </summary>
    void OnHeal(int healerViewId, float healAmount)
    {
        if (!healEffects.ContainsKey(healerViewId))
        {
            healEffects[healerViewId] = AddEffect(EffectType.Repair);
            healEffects[healerViewId].progress = -1.5f;
        }
        else
        {
            healEffects[healerViewId].progress = -1.5f;
        }
    }

    private void Start()
    {
        ContainerHolder.Container.BuildUp(this);

        // Subscribes even in the Main scene; OnDestroy unsubscribes.
        _scoreboardStateHolder.OnUpdateState += OnScoreboardUpdated;
        
        // In the Main scene the car is display-only: the script and its audio are disabled, and
        // the car is never added to PlayersList.
        if (SceneManager.GetActiveScene().name == "Main")
        {
            enabled = false;
            _vehicleAudio.SetActive(false);
            _vehicleAudioScript.enabled = false;
            return;
        }

        PlayersList.Add(this);

        damageable.OnDamage += OnDamage;
        damageable.OnHeal += OnHeal;
        damageable.OnDeath += OnDeath;
        damageable.OnDestroyObject += SetupSpawn;

        _carFlares = GetComponentInChildren<CarFlaresScript>();

        if (IsMainPlayer)
        {
            Player = this;
            PlayerTeam = Team;
            _hud.HealthVisible = true;

            var cameraControllerObject = GameObject.FindGameObjectWithTag("CameraController");
            camController = cameraControllerObject.GetComponent<VehicleCameraController>();
            camController.target = this.transform;

            _targetFrameSpawner.ForceSpawn();
            _crosshairSpawner.ForceSpawn();

            UpdateCrosshair();
            _hud.Health = 1f;
            _hud.AmmoPercent = 1f;

            camController.mode = VehicleCameraController.Mode.SmoothFollow;

            // Shake strength is damage*25/max clamped to 2..6. For example, 200 damage against
            // 1000 max gives 5, and 40 damage gives 1, clamped to 2.
            damageable.OnDamage += (damagerViewId, damageAmount) =>
            {
                var impact = damageAmount * 25f / (damageable.maxHitpoints);
                var impactInt = (int) Mathf.Clamp(impact, 2, 6);
                CameraShake.instance.Shake(impactInt);
            };
            
            // Input is added at runtime, so only the main player's car reads local controls.
            gameObject.AddComponent<VehicleStandardInput>();

            var turretTargetObject = _weaponF3DPlayerTurretController2.gameObject;
            var targetSelector = turretTargetObject.AddComponent<DesertWars.TargetSelector>();
            targetSelector.Owner = this;
            _weaponF3DPlayerTurretController2.TargetSelector = targetSelector;
        }
        else
        {
            // Owned bots get a BotBrain and a target selector; remote bots get only the bot flag
            // on the weapon; remote human cars become puppets.
            if (IsBot)
            {
                if (PhotonView.isMine)
                {
                    gameObject.AddComponent<BotBrain>();

                    var turretTargetObject = _weaponF3DPlayerTurretController2.gameObject;
                    var targetSelector = turretTargetObject.AddComponent<DesertWars.TargetSelector>();
                    targetSelector.Owner = this;
                    _weaponF3DPlayerTurretController2.TargetSelector = targetSelector;
                }
                weaponController.IsBot = true;
            }
            else
            {
                foreach (var mono in _disableOnPuppet)
                {
                    mono.enabled = false;
                }

                _puppetWheels.Init();
                _carGravityController.useGravity = false;
                ShadowProjector.enabled = false;
            }

            _healthbarSpawner.ForceSpawn();
            _healthbar = _healthbarSpawner.Widget.GetComponent<HealthBar>();
            _healthbar.owner = this;

            // Ally status is judged against the local Photon player's team, and only enemies get a
            // target marker.
            if (Team == TeamExtensions.GetTeam(PhotonNetwork.player))
            {
                _healthbar.IsAlly = true;
            }
            else
            {
                _targetMarkerSpawner.ForceSpawn();
                _healthbar.IsAlly = false;
            }
        }
    }

    /// <summary>
    /// timer includes the destroy effect time. For example, 7 with DestroyEffectTime 2 leaves 5
    /// seconds after the effects clear. Removing index 0 until empty works because RemoveEffect
    /// shrinks the list.
    /// </summary>
    IEnumerator ResetAfterDeath(int timer)
    {
        yield return new WaitForSeconds(Damageable.DestroyEffectTime);
        isOnFire = false;
        isHealed = false;
        var time = timer - Damageable.DestroyEffectTime;

        while (currentEffects.Count > 0)
        {
            RemoveEffect(currentEffects[0]);
        }

        weaponController.ResetAfterDeath();
        _vehicleController.maxSpeedForward = _upgradeDef.MaxSpeedForward;
        _vehicleController.maxSpeedReverse = _upgradeDef.MaxSpeedReverse;
        

        // While dead, the main player's camera follows the first living teammate in PlayersList.
        // This car is dead, so it is skipped; with no teammate alive, the camera falls back to
        // mouse orbit.
        if (IsMainPlayer)
        {
            while (time >= 0.0f)
            {
                var needReset = camController.target == null || camController.target == transform;
                if (!needReset)
                {
                    var car = camController.target.GetComponent<CarScript>();
                    needReset = car == null || !car.damageable.isAlive;
                }

                if (needReset)
                {
                    bool found = false;
                    for (var i = 0; i < PlayersList.Count; ++i)
                    {
                        var car = PlayersList[i];
                        if (car.damageable.isAlive && car.Team == PlayerTeam)
                        {
                            camController.mode = VehicleCameraController.Mode.SmoothFollow;
                            camController.target = car.transform;
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        camController.target = null;
                        camController.mode = VehicleCameraController.Mode.MouseOrbit;
                    }
                }

                time -= Time.deltaTime;
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(time);
        }
        
        // Respawn: the car is placed at its spawn point, its health restored, its body faded in,
        // and its HUD or health bar shown again.
        SetupSpawn();
        damageable.ResetAfterDeath();
        _bodyChanger.FadeIn();
        _carFlares.gameObject.SetActive(true);

        if (IsMainPlayer)
        {
            camController.target = this.transform;
            camController.mode = VehicleCameraController.Mode.SmoothFollow;
            _gui.Show<HUD>();
            _hud.HealthVisible = true;
            gameObject.GetComponentInChildren<CarSmokeScript>(true).gameObject.SetActive(true);
        }
        else
        {
            _healthbar.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Runs on every client for this car. Any earlier reset coroutine is stopped so only one
    /// respawn timer runs.
    /// </summary>
    public void OnDeath(int killerId)
    {
        if (IsMainPlayer)
        {
            if (aura != null)
            {
                aura.SetAuraEnabled(false);
            }
            _hud.HealthVisible = false;
            var respawnScreen = _gui.Show<RespawnScreen>();
            // The respawn screen's callback hides the screen and, during the Match state, shows
            // the keep-cubes hint.
            respawnScreen.Setup(_localizationData.Get("Respawning"), _localizationData.Get("Getready"), ResetAfterDeathTime, () =>
            {
                _gui.Hide(respawnScreen.gameObject);
                if (_gameMode.CurrentState == FSMGrabPoints.FsmState.Match)
                {
                    _hud.SetStatusText(_localizationData.Get("inGameHints_keepCubes"));
                }
            });
            gameObject.GetComponentInChildren<CarSmokeScript>(true).gameObject.SetActive(false);
        }
        else
        {
            _healthbar.MoveNumbersToPool();
            _healthbar.gameObject.SetActive(false);
        }
        // Shows the fire at once.
        SetOnFire();
        // Update keeps the fire shown while the flag is set; ResetAfterDeath clears it.
        isOnFire = true;
        _bodyChanger.FadeOut();
        _carFlares.gameObject.SetActive(false);

        if (_resetAfterDeath != null)
        {
            StopCoroutine(_resetAfterDeath);
        }

        _resetAfterDeath = StartCoroutine(ResetAfterDeath(ResetAfterDeathTime));
    }

    /// <summary>
    /// Once a second while alive, heals every car on its own team within HealerRegenRadius, itself
    /// included at distance 0. Targets are chosen by team and distance only.
    /// </summary>
    IEnumerator RegenFriends()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            if (damageable.isAlive)
            {
                foreach (var car in PlayersList)
                {
                    if (car.Team == Team)
                    {
                        if ((car.transform.position - transform.position).magnitude <= _abilitiesSettings.HealerRegenRadius)
                        {
                            car.damageable.Heal(photonView.viewID, _abilitiesSettings.HealerRegenPerSec);
                        }
                    }
                }
            }
        }
    }

    IEnumerator IncreaseDamageOnFullHp()
    {
        var focusEffect = new Effect(EffectType.Focus);
        // The factor set at spawn, with a noob player's bot adjustment, is the base here.
        var baseDamageKoeff = weaponController.DamageKoeff;
        
        while (true)
        {
            // Focus holds at or above the upgrade's hitpoints. For example, base 1.0 and
            // FocusDamageFactor 0.5 give 1.5.
            bool focus = damageable.hitpoints >= _upgradeDef.HitPoints;
            weaponController.DamageKoeff = !focus ? baseDamageKoeff : _abilitiesSettings.FocusDamageFactor + baseDamageKoeff;
            
            if (focus && !currentEffects.Contains(focusEffect))
            {
                AddEffect(focusEffect);
            }

            if (!focus && currentEffects.Contains(focusEffect))
            {
                RemoveEffect(focusEffect);
            }
            yield return null;
        }   
    }

    /// <summary>
    /// Bonus damage grows with missing health. At 250 of 1000 hitpoints, the factor is
    /// 0.75*RadeDamageFactor plus the base; at full health the bonus is zero.
    /// </summary>
    IEnumerator IncreaseDamageOnLowHp()
    {
        var rageEffect = new Effect(EffectType.Rage);
        var baseDamageKoeff = weaponController.DamageKoeff;

        while (true)
        {
            var hpPercent = damageable.hitpoints / _upgradeDef.HitPoints;
            var rage = hpPercent < 1.0f;
            weaponController.DamageKoeff = (1 - hpPercent) * _abilitiesSettings.RadeDamageFactor + baseDamageKoeff;
            

            if (rage && !currentEffects.Contains(rageEffect))
            {
                AddEffect(rageEffect);
            }

            if (!rage && currentEffects.Contains(rageEffect))
            {
                RemoveEffect(rageEffect);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Captures the current limits before waiting for any wheel to touch the ground, then boosts
    /// them for SedanTimeIncreaseSpeedOnStart seconds while progress runs from 0 to 1, and finally
    /// restores them. The effect goes straight into the list and skips AddEffect's fire and heal
    /// handling.
    /// </summary>
    IEnumerator IncreaseSpeedOnStart()
    {
        var currSpeed = _vehicleController.maxSpeedForward;
        var currForce = _vehicleController.maxDriveForce;

        while (!_wheelColliders.Any(w => w.isGrounded))
        {
            yield return null;
        }

        var effect = new Effect(EffectType.FastStart);
        currentEffects.Add(effect);
        
        if (IsMainPlayer)
        {
            _hud.AddEffect(effect);
        }
        
        _vehicleController.maxSpeedForward *= _abilitiesSettings.SedanChangeSpeedOnStartKoeff;
        _vehicleController.maxDriveForce *= _abilitiesSettings.SedanForceChangeOnStartKoeff;
        float totalTime = _abilitiesSettings.SedanTimeIncreaseSpeedOnStart;
        var timeLeft = totalTime;

        while (timeLeft > 0.0f)
        {
            timeLeft -= Time.deltaTime;
            effect.progress = 1 - timeLeft/totalTime;
            yield return null;
        }
        
        currentEffects.Remove(effect);
        if (IsMainPlayer)
        {
            _hud.RemoveEffect(effect);
        }

        _vehicleController.maxDriveForce = currForce;
        _vehicleController.maxSpeedForward = currSpeed;
    }

    private void OnScoreboardUpdated()
    {
        // Matches this car by unit ID and takes its score to be the number of items that player
        // holds.
        var scoreboardPlayer = _scoreboardStateHolder.State.Players.FirstOrDefault(x => x.UnitId == UnitIdUtils.GetUnitId(PhotonView.viewID));
        if (scoreboardPlayer != null)
        {
            this.CurrScore = scoreboardPlayer.Items.Count;
            if (_healthbar != null)
            {
                _healthbar.Score = scoreboardPlayer.Items.Count;
            }
        }
    }

    public void DestroyCar()
    {
        // Only the owning client may destroy the networked object.
        if (!this.PhotonView.isMine)
        {
            return;
        }

        PhotonNetwork.Destroy(this.PhotonView);
    }

    public void ResetBeforeMatch()
    {
        // Hides the car at once, starts a four-second reset and places it at the spawn now;
        // ResetAfterDeath places it again when it ends.
        var carInvisibilityEffect = GetComponentInChildren<CarInvisibilityEffect>();
        if (carInvisibilityEffect)
        {
            Debug.LogError("disabling carInvisibilityEffect: " + carInvisibilityEffect);
            carInvisibilityEffect.Disable();
        }

        if (IsMainPlayer)
        {
            if (aura != null)
            {
                aura.SetAuraEnabled(false);
            }
            _hud.HealthVisible = false;
            _gui.Hide<HUD>();
            gameObject.GetComponentInChildren<CarSmokeScript>(true).gameObject.SetActive(false);
            camController.mode = VehicleCameraController.Mode.LookAt;
        }

        damageable._rigidbody.velocity = Vector3.zero;
        damageable._rigidbody.angularVelocity = Vector3.zero;
        _bodyChanger.FadeOut(0f);

        if (_resetAfterDeath != null)
        {
            StopCoroutine(_resetAfterDeath);
        }

        _carFlares.gameObject.SetActive(false);
        _resetAfterDeath = StartCoroutine(ResetAfterDeath(4));
        SetupSpawn();
    }
    
    private void OnDestroy()
    {
        // Listeners are told before the car leaves PlayersList and its widgets are destroyed.
        OnCarScriptDestroyed(this);
        if (IsMainPlayer)
        {
            foreach (var effect in currentEffects)
            {
                _hud.RemoveEffect(effect);
            }
        }
        PlayersList.Remove(this);
        _crosshairSpawner.ForceDestroy();
        _healthbarSpawner.ForceDestroy();
        _targetFrameSpawner.ForceDestroy();
        _targetMarkerSpawner.ForceDestroy();
        
        if (IsMainPlayer && Player == this)
        {
            Player = null;
        }
        if (_scoreboardStateHolder != null)
        {
            _scoreboardStateHolder.OnUpdateState -= OnScoreboardUpdated;
        }
    }

#region remote

    public static void ResetVehicle()
    {
        // Static entry point that resets the local player's car, if there is one.
        if (Player != null && Player.IsMainPlayer)
        {
            Player.ResetThisVehicle();
        }
    }
        
    public void ResetThisVehicle()
    {
        // Only the owner resets, since restore and repair act on its own physics.
        if (!photonView.isMine)
        {
            return;
        }

        _carRestoreScript.ResetCar();
        _vehicleDamage.Repair();
    }
#endregion

    /// <summary>
    /// Linear search over PlayersList; returns null when no car has that view ID.
    /// </summary>
    public static CarScript GetByViewId(int viewId)
    {
        for (var i = 0; i < PlayersList.Count; ++i)
        {
            var car = PlayersList[i];
            if (car.ViewId == viewId)
            {
                return car;
            }
        }
        return null;
    }

    /// <summary>
    /// Bots are matched by view ID and human cars by owner actor number; destroyed entries are
    /// skipped.
    /// </summary>
    public static CarScript GetByUnitId(int unitId)
    {
        for (var i = 0; i < PlayersList.Count; ++i)
        {
            var car = PlayersList[i];
            if (car == null) continue;

            if (car.IsBot)
            {
                if (car.ViewId == unitId)
                {
                    return car;
                }
            }
            else if (car.photonView.OwnerActorNr == unitId)
            {
                return car;
            }
        }
        return null;
    }

    public int ViewId
    {
        get
        {
            return PhotonView.viewID;
        }
    }

    public IEnumerable<CarScript> Enemies
    {
        get
        {
            // Evaluated lazily, so it reflects PlayersList at the time of enumeration; Teammates
            // includes this car.
            return PlayersList.Where(x => x.Team != Team);
        }
    }

    public IEnumerable<CarScript> Teammates
    {
        get
        {
            return PlayersList.Where(x => x.Team == Team);
        }
    }

    public bool IsMainPlayer
    {
        get
        {
            // A bot is never the main player; a non-bot is when this client owns it or DebugMode
            // is on.
            return PhotonView.isMine && !_isBot || DebugMode && !_isBot;
        }
    }

    public bool IsBot
    {
        get
        {
            return _isBot;
        }
        set
        {
            _isBot = value;
        }
    }

    public void UpdateCrosshair()
    {
        if (Crosshair.instance != null)
        {
            Crosshair.instance.SetCurrentCrosshair(weaponController.weaponDef.CrosshairType);
        }
    }

    /// <summary>
    /// The owner sets these in AddEffect and RemoveEffect, other clients receive them from the
    /// stream, and Update draws them.
    /// </summary>
    private bool isOnFire;
    private bool isHealed;

    /// <summary>
    /// Creates the fire once under burnPoint, then only re-enables it.
    /// </summary>
    private void SetOnFire()
    {
        if (fire == null)
        {
            fire = Instantiate(burnEffectPrefab);
            fire.transform.SetParent(burnPoint);
            fire.transform.localPosition = Vector3.zero;
            fire.transform.rotation = Quaternion.identity;
        }
        else if (!fire.activeInHierarchy)
        {
            fire.SetActive(true);
        }
    }

    void Update()
    {
        // Nothing is updated while disconnected from Photon.
        if (!PhotonNetwork.connected)
        {
            return;
        }
        UpdateHealthBar();

        // The weapon target changes only when the selector has one, so the last target stays when
        // it loses it.
        if (this._weaponF3DPlayerTurretController2.TargetSelector)
        {
            var target = this._weaponF3DPlayerTurretController2.TargetSelector.targetCar;
            if (target != null)
            {
                weaponController.targetCar = target;
            }
        }

        if (IsMainPlayer)
        {
            // The ammo bar shows at most 10 segments.
            var ammoSegments = Mathf.Clamp(weaponController.weaponUpgradeDef.Ammo, 0, 10);

            if (targetSelector.enabled)
            {
                if (targetSelector.targetCar != null)
                {
                        camController.smoothFollow.secondaryTarget = targetSelector.targetCar.transform;
                }
                else
                {
                        camController.smoothFollow.secondaryTarget = null;
                }
            }

            if (TargetArea.instance == null)
            {
                Debug.Log("TargetArea.instance == null");
                return;
            }
            TargetArea.instance.SetMaxAmmo(ammoSegments);
            TargetArea.instance.ammoBlock.SetActive(weaponController.weaponUpgradeDef.Ammo > 0);
            
            
            // Small magazines show the exact fraction, for example 3 of 5 gives 0.6.
            if (weaponController.weaponUpgradeDef.Ammo < 10)
            {
                TargetArea.instance.AmmoPercent = ((float) weaponController.ammo) / weaponController.weaponUpgradeDef.Ammo;
            }
            else
            {
                
                // Rounds ammo up to the next tenth so a partly filled bar never reads empty while
                // ammo remains. For example, 7 of 20 gives 3.5, rounded up to 4, so 0.4; a full
                // magazine gives 1 and an empty one 0.
                TargetArea.instance.AmmoPercent = Mathf.CeilToInt(weaponController.ammo * 10f / weaponController.weaponUpgradeDef.Ammo) / 10f;  
            }
            
            TargetArea.instance.ReloadPercent = weaponController.reloadTimer / weaponController.weaponUpgradeDef.ReloadTime;
        }

        if (isOnFire)
        {
            SetOnFire();
        }
        else if (fire != null && fire.activeInHierarchy)
        {
            fire.SetActive(false);
        }

        if (isHealed)
        {
            if (heal == null)
            {
                heal = Instantiate(healEffectPrefab);
                heal.transform.SetParent(burnPoint);
                heal.transform.localPosition = Vector3.zero;
                heal.transform.localRotation = Quaternion.identity;
                // Particle shapes take the body's bounding box y size as x and its x size as y.
                var boundingBox = _bodyChanger.GetBoundingBox();

                foreach (var particleSystem in heal.GetComponentsInChildren<ParticleSystem>())
                {
                    var shape = particleSystem.shape;
                    shape.scale = new Vector3(boundingBox.size.y, 
                        boundingBox.size.x, 1);
                }
            }
            else if (!heal.activeInHierarchy)
            {
                heal.SetActive(true);
            }
        } 
        else if (heal != null && heal.activeInHierarchy)
        {
            heal.SetActive(false);
        }

        // Each heal effect counts up from -1.5. It is removed once it reaches zero, and its key is
        // dropped after the loop.
        foreach (var pair in healEffects)
        {
            pair.Value.progress += Time.deltaTime;

            if (pair.Value.progress >= 0.0f)
            {
                toRemove.Add(pair.Key);
                RemoveEffect(pair.Value);
            }
        }

        for (var i = 0; i < toRemove.Count; ++i)
        {
            var key = toRemove[i];
            healEffects.Remove(key);
        }

        toRemove.Clear();
    }
}
