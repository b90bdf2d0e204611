/*
 * Update drives the weapon each frame. It advances a running reload, asks LockedTarget for a
 * target, ticks the rocket with that target, and fires when the shot timer has run out. The view
 * is found lazily among the children and supplies both the sockets that shots cycle through and
 * the hit-chance curve. The public fields ammo, reloadTimer and IsShooting are rewritten here, and
 * ResetAfterDeath restores them for a respawn.
 */
using System;
using DesertWars;
using DraviBex.SharedLogic.Modules;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Forge3D
{
    /// <summary>
    /// A car's weapon: mounts the weapon's model, and fires every ShootingPeriod at the locked
    /// target in range, spending ammo and reloading. On the owner's side each shot that hits (by
    /// the weapon's hit chance at that distance) deals Damage × DamageKoeff, its impulse and its
    /// damage over time through the target's Damageable. A Hummer also launches its rocket at the
    /// target whenever the rocket's cooldown is over.
    /// </summary>
    public class F3DFXController : MonoBehaviour
    {
        [SerializeField] private Transform _impactPrefab;
        [SerializeField] private F3DHummerRocket _rocketPrefab;
        /// <summary>
        /// Seconds between rockets. Start and ResetAfterDeath set _rocketTimer to this value, so
        /// the first rocket can leave as soon as a target is locked.
        /// </summary>
        [SerializeField] private float _rocketCooldown = 8f;
        /// <summary>
        /// Damage per second over _dotTime seconds; it is applied only when this is above zero.
        /// </summary>
        [SerializeField] private float _dotPerSecond;
        [SerializeField] private float _dotTime;
        // Half view angles (horizontal, vertical) within which a bot sees a target.
        [SerializeField] private Vector2 _weaponAngles = new Vector2(35f, 25f);

        /// <summary>
        /// Shots left in the clip. A shot spends one only when the upgrade's Ammo is above zero, so
        /// an Ammo of zero fires without limit and never reloads.
        /// </summary>
        [NonSerialized] public int ammo;
        [NonSerialized] public float DamageKoeff = 1f;
        [NonSerialized] public float reloadTimer;
        [NonSerialized] public bool IsShooting;
        [NonSerialized] public bool IsBot;

        private WeaponDef _weaponDef;
        private F3DWeaponView _view;
        /// <summary>
        /// Seconds until the next shot may fire. It can drop below zero, and the period is added to
        /// it rather than assigned.
        /// </summary>
        private float _shotTimer;
        private bool _reloading;
        /// <summary>
        /// Counts shots; taken modulo the socket count, it cycles through the barrels.
        /// </summary>
        private int _socketIndex;
        private float _rocketTimer;

        public WeaponDef weaponDef
        {
            get { return _weaponDef; }
            // Setting a def also switches the view's model to that weapon type, once the view
            // exists.
            set
            {
                _weaponDef = value;
                if (value != null && View != null)
                {
                    View.SetCurrentWeapon(value.WeaponType);
                }
            }
        }

        public WeaponUpgradeDef weaponUpgradeDef { get; set; }

        public CarScript OwnerCar { get; set; }

        public CarScript targetCar { get; set; }

        public float MaxDistanceToShoot
        {
            // This is zero without an upgrade, so LockedTarget then rejects any target at a
            // positive distance.
            get { return weaponUpgradeDef != null ? weaponUpgradeDef.MaxDistance : 0f; }
        }

        public Transform CurrentSocket
        {
            get
            {
                var sockets = View != null ? View.TurretSocket : null;
                if (sockets == null || sockets.Length == 0)
                {
                    // Without sockets, shots and range checks start from this object's own
                    // transform.
                    return transform;
                }
                return sockets[_socketIndex % sockets.Length].transform;
            }
        }

        private F3DWeaponView View
        {
            get
            {
                if (_view == null)
                {
                    // The search includes inactive children, and the result is cached, so it
                    // repeats only while nothing has been found.
                    _view = GetComponentInChildren<F3DWeaponView>(true);
                }
                return _view;
            }
        }

        public Vector2 GetWeaponAngles()
        {
            return _weaponAngles;
        }

        public float GetHitChance(float distance)
        {
            var hitChance = View != null ? View.hitChance : null;
            if (hitChance == null || hitChance.distanceToChance == null)
            {
                // Without a curve, every shot hits.
                return 1f;
            }
            // The clamp keeps the value a probability; a curve value of 1.3 counts as a sure hit.
            return Mathf.Clamp01(hitChance.distanceToChance.Evaluate(distance));
        }

        /// <summary>Shows a hit's impact effect at that point.</summary>
        public void SeekerImpact(Vector3 position)
        {
            F3DPool pool;
            // Impacts come from the pool registered as GeneratedPool; without that pool no effect
            // shows.
            if (_impactPrefab != null && F3DPoolManager.Pools.TryGetValue("GeneratedPool", out pool) && pool != null)
            {
                pool.Spawn(_impactPrefab, position, Quaternion.identity);
            }
        }

        public void ResetAfterDeath()
        {
            ammo = weaponUpgradeDef != null ? weaponUpgradeDef.Ammo : 0;
            reloadTimer = 0f;
            _reloading = false;
            _shotTimer = 0f;
            targetCar = null;
            IsShooting = false;
            _rocketTimer = _rocketCooldown;
        }

        private void Start()
        {
            _rocketTimer = _rocketCooldown;
        }

        private void Update()
        {
            // Nothing happens until the car, the upgrade and the weapon def are all set.
            if (OwnerCar == null || weaponUpgradeDef == null || _weaponDef == null)
            {
                return;
            }

            if (_reloading)
            {
                // Reload time counts up frame by frame and refills the clip once it reaches
                // ReloadTime. With a ReloadTime of 2 at 60 frames a second, that takes about 120
                // frames.
                reloadTimer += Time.deltaTime;
                if (reloadTimer >= weaponUpgradeDef.ReloadTime)
                {
                    ammo = weaponUpgradeDef.Ammo;
                    reloadTimer = 0f;
                    _reloading = false;
                }
            }

            var target = LockedTarget();
            // The rocket is ticked regardless of the reload, so a Hummer can launch rockets while
            // its gun reloads.
            UpdateRocket(target);

            // IsShooting stays true while a target is held and no reload runs, even in frames
            // where the timer blocks the shot.
            IsShooting = target != null && !_reloading;
            // The timer counts down only while it is above zero. After an idle spell it rests at
            // or just below zero, so the next shot fires at once.
            if (_shotTimer > 0f)
            {
                _shotTimer -= Time.deltaTime;
            }
            if (!IsShooting || _shotTimer > 0f)
            {
                return;
            }

            // Adding the period keeps the rate steady at uneven frame times: a timer at -0.01 with
            // a period of 0.2 becomes 0.19.
            _shotTimer += weaponUpgradeDef.ShootingPeriod;
            Fire(target);
        }

        /// <summary>The selector's target while it is locked, alive and in range; otherwise null.</summary>
        private CarScript LockedTarget()
        {
            if (!OwnerCar.damageable.isAlive)
            {
                return null;
            }
            var selector = OwnerCar.targetSelector;
            // The selector's target must match the targetCar this weapon was given; any mismatch
            // means no target.
            if (selector == null || !selector.enabled || selector.targetCar == null || selector.targetCar != targetCar)
            {
                return null;
            }
            // Lock-on weapons also wait for the selector to finish locking.
            if (_weaponDef.CrosshairType == CrosshairType.LockOn && !selector.TargetLocked)
            {
                return null;
            }
            var target = selector.targetCar;
            if (!target.damageable.isAlive || target.Team == OwnerCar.Team)
            {
                return null;
            }
            // Range is measured from the current socket, so it can differ slightly from barrel to
            // barrel.
            if (Vector3.Distance(CurrentSocket.position, target.transform.position) > MaxDistanceToShoot)
            {
                return null;
            }
            return target;
        }

        private void Fire(CarScript target)
        {
            var socket = CurrentSocket;
            // The socket advances even when the shot misses.
            _socketIndex++;

            // The last round clamps ammo to zero and starts the reload.
            if (weaponUpgradeDef.Ammo > 0)
            {
                ammo--;
                if (ammo <= 0)
                {
                    ammo = 0;
                    _reloading = true;
                    reloadTimer = 0f;
                }
            }

            var toTarget = target.transform.position - socket.position;
            // A roll above the hit chance misses. With a chance of 0.7, a roll of 0.8 misses and
            // 0.5 hits. A miss still spends its ammo.
            if (Random.value > GetHitChance(toTarget.magnitude))
            {
                return;
            }

            // Each copy of the car rolls on its own, but only the owner's hitting roll reaches the
            // damage below.
            SeekerImpact(target.transform.position);

            // Damage is dealt once, by the shooter's owner; the target's copies learn it by RPC.
            if (!OwnerCar.PhotonView.isMine && !CarScript.DebugMode)
            {
                return;
            }
            target.damageable.ApplyDamage(OwnerCar.ViewId, weaponUpgradeDef.Damage * DamageKoeff);
            if (weaponUpgradeDef.PhysImpulse > 0f)
            {
                // The push points from the firing socket toward the target.
                target.damageable.AddForceAtPosition(toTarget.normalized * weaponUpgradeDef.PhysImpulse, target.transform.position);
            }
            if (_dotPerSecond > 0f)
            {
                target.damageable.ApplyDOT(OwnerCar.ViewId, _dotPerSecond, _dotTime);
            }
        }

        private void UpdateRocket(CarScript target)
        {
            if (OwnerCar.CarType != CarType.Hummer || _rocketPrefab == null)
            {
                return;
            }
            // The Invisible effect's progress shows the rocket cooldown: 4 seconds into an
            // 8-second cooldown gives 0.5.
            var effect = OwnerCar.GetEffect(EffectType.Invisible);
            if (_rocketTimer < _rocketCooldown)
            {
                // The timer stops counting once it reaches the cooldown, so with no target the
                // rocket waits ready.
                _rocketTimer += Time.deltaTime;
            }
            if (effect != null)
            {
                effect.progress = Mathf.Clamp01(_rocketTimer / _rocketCooldown);
            }
            if (target == null || _rocketTimer < _rocketCooldown)
            {
                return;
            }
            _rocketTimer = 0f;
            var socket = CurrentSocket;
            // Each rocket is a new instance, not taken from a pool. It does not advance the socket
            // index.
            var rocket = Instantiate(_rocketPrefab, socket.position, socket.rotation);
            rocket.Fire(target.transform, OwnerCar);
        }
    }
}
