/*
 * Picks a current target car and builds up a lock value on it. Each UpdateTargets pass gathers
 * living enemy cars that pass a raycast line-of-sight test and a view test, updates the main
 * player's target markers, and sorts the candidates with a TargetComparer. It then grows the lock
 * on the top candidate, lets the lock decay when the held target is no longer a candidate, or
 * switches to a new target and resets the lock. The main player's selector runs every frame from
 * Update, while the other selectors register with the shared dispatcher and are stepped by it.
 * Owner must be set before Start, because its setter also creates the comparer.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Pathfinding;
using DesertWars;
using DraviBex.SharedLogic.Modules;
using UnityDI;
using DraviBex.UI;

namespace DesertWars
{
    public class TargetSelector : MonoBehaviour
    {
        public const float LowPlayerHealth = 0.25f;
        
        [Dependency]
        private CameraStack _cameraStack;
        [Dependency]
        private Gui _gui;
        [Dependency]
        private ExperienceModule _expModule;
        [Dependency]
        private TargetSelectionDispatcher _dispatcher;

        private CarScript _owner;
        public CarScript Owner { 
            get { return _owner; }
            // Assigning Owner rebuilds the comparer, so sorting always uses this owner's position,
            // weapon and damage record.
            set { _comparer = new TargetComparer(value); _owner = value;}
        }

        TargetComparer _comparer;

        /// <summary>
        /// Lock progress from 0 to 1. TargetLocked is true only at exactly 1, a value that
        /// Mathf.Clamp01 reaches.
        /// </summary>
        public float lockValue;

        public CarScript targetCar;

        private List<CarScript> targetableCars = new List<CarScript>(4);

        public Dictionary<CarScript, float> DistanceToCar = new Dictionary<CarScript, float>();

        /// <summary>
        /// One raycast buffer shared by every selector; only the first 10 hits of a ray are
        /// examined.
        /// </summary>
        static RaycastHit[] raycastHits = new RaycastHit[10];

        public bool TargetLocked { get { return lockValue == 1; } }
        private float lockLossTime = 0.4f;
        // The dispatcher updates a bot's selector once a round, so the lock moves by the time since the last update.
        private float _lastUpdateTime;

        [Header("Bot stuff")]
        public Vector2 viewAngles;

        private void Awake()
        {
            // Fills the [Dependency] fields from the container, which must happen before Start
            // uses _dispatcher.
            ContainerHolder.Container.BuildUp(this);
        }

        void Start()
        {
            // The main player is left out because its own Update already calls UpdateTargets every
            // frame.
            if (!Owner.IsMainPlayer)
                _dispatcher.AddTargetSelector(this);
        }

        void OnDestroy()
        {
            if (_dispatcher != null)
                _dispatcher.RemoveTargetSelector(this);
        }

        bool IsTargetTooFarToShoot(CarScript car)
        {
            float sqrDist = (car.transform.position - transform.position).sqrMagnitude;

            float sqrMaxDist = Owner.weaponController.MaxDistanceToShoot * Owner.weaponController.MaxDistanceToShoot;

            // The distances are squared, so the slack of 5 is in squared units: with a
            // MaxDistanceToShoot of 20 the limit is 405, about 20.12 units.
            if (sqrDist > (sqrMaxDist + 5))
                return true;
            else
                return false;

        }

        public bool IsVisible(CarScript car)
        {
            if ((car.damageable.hitBox != null && car.IsInvisible) || Owner == null)
                return false;

            if (IsTargetTooFarToShoot(car))
                return false;

            var ownerPos = Owner.weaponController.CurrentSocket.position;
            var direction = (car.damageable.hitBox.transform.position + car.damageable.hitBox.center) - ownerPos;
            // The distance is set to -1 before the cast, so any car that is tested but not hit
            // first keeps -1 in the dictionary.
            DistanceToCar[car] = -1;
         
            
            var closest = Mathf.Infinity;
            RaycastHit closestHit = new RaycastHit();
            var closestCarFound = false;

            // Casts up to 150 units from the current weapon socket toward the centre of the
            // target's hit box, ignoring triggers. RaycastNonAlloc returns hits in no set order,
            // so the loop finds the nearest one itself and skips the owner's own hit box.
            int hitsCount = Physics.RaycastNonAlloc(ownerPos, direction, raycastHits, 150, Physics.AllLayers, QueryTriggerInteraction.Ignore);

            for(int i = 0; i < hitsCount; i++)
            {
                if (raycastHits[i].collider == _owner.damageable.hitBox)
                    continue;
                if(raycastHits[i].distance < closest)
                {
                    closest = raycastHits[i].distance;
                    closestHit = raycastHits[i];
                    closestCarFound = true;
                }
            }

            // The car counts as visible only when the nearest hit is its own hit box; any other
            // collider in between blocks the line of sight.
            if (closestCarFound && closestHit.collider == car.damageable.hitBox)
            {
                DistanceToCar[car] = closestHit.distance;
                return true;
            }

            return false;
        }

        bool IsCarInFrame(CarScript car)
        {
            // Bots use the weapon's aim angles as a view cone, while the player uses the on-screen
            // target area.
            if (Owner.IsBot)
            {
                if (CarScript.Player == car)
                {
                    // Bots ignore a novice player whose Health is below LowPlayerHealth (0.25).
                    if (_expModule.IsNoob)
                    {
                        if (CarScript.Player.damageable.Health < LowPlayerHealth)
                        {
                            return false;
                        }
                    }
                }

                viewAngles = Owner.weaponController.GetWeaponAngles();

                Vector3 toCar = car.transform.position - Owner.transform.position;
                // Cars behind the owner are rejected before the angle test.
                if(Vector3.Dot(toCar, Owner.transform.forward) < 0)
                {
                    return false;
                }

                Vector3 localPos = Owner.transform.InverseTransformDirection(toCar);

                // The horizontal and vertical angles are measured separately in the owner's local
                // space. A car at local (1, 0, 1) is 45 degrees off in x and 0 in y, so it passes
                // only if viewAngles.x is above 45.
                var angleX = Vector3.Angle(Vector3.forward, new Vector3(localPos.x, 0, localPos.z));
                var angleY = Vector3.Angle(Vector3.forward, new Vector3(0, localPos.y, localPos.z));

                return angleX < viewAngles.x && angleY < viewAngles.y;
            }
            else
            {
                Camera cam = _cameraStack.TopCamera;
                var rectBounds = TargetArea.instance.transform as RectTransform;

                var screenPos = cam.WorldToScreenPoint(car.transform.position);

                // The check screenPos.z > 0 rejects points behind the camera, which
                // WorldToScreenPoint could otherwise project inside the rectangle.
                return RectTransformUtility.RectangleContainsScreenPoint(rectBounds, screenPos, _gui.UiCamera) && screenPos.z > 0;
            }
        }
        
        void Update()
        {
            if (Owner == null || !Owner.damageable.isAlive)
                return;

            if (!Owner.IsMainPlayer)
                return;

            UpdateTargets();
        }

        public void UpdateTargets()
        {
            // The time is recorded before the early return, so a call made after the owner revives
            // does not count the time spent dead.
            var deltaTime = Time.time - _lastUpdateTime;
            _lastUpdateTime = Time.time;
            if (Owner == null || !Owner.damageable.isAlive)
                return;

            targetableCars.Clear();
            
            for (int i = 0; i < CarScript.PlayersList.Count; i++)
            {
                var car = CarScript.PlayersList[i];

                if (car.Team == Owner.Team)
                    continue;

                if (!car.damageable.isAlive)
                {
                    // Dead enemies have their markers hidden.
                    if (TargetMarker.TargetMarkers.ContainsKey(car))
                        TargetMarker.TargetMarkers[car].SetVisible(false);                  
                    continue;
                }
         
                var carVisible = (IsVisible(car));

                // Markers are changed only by the main player's own selector.
                if (Owner == CarScript.Player)
                {
                    if(TargetMarker.TargetMarkers.ContainsKey(car))
                        TargetMarker.TargetMarkers[car].SetVisible(carVisible);
                }

                if (!carVisible)
                    continue;


                var inFrame = IsCarInFrame(car);

                if (Owner == CarScript.Player)
                {
                    if(TargetMarker.TargetMarkers.ContainsKey(car))
                        TargetMarker.TargetMarkers[car].SetLocked(inFrame);
                }

                if (inFrame && !(targetableCars.Contains(car)))
                    targetableCars.Add(car);
            }

            bool lockAmountTrend = true;
            // A held target that dropped out of the candidates is put back in the list with
            // lockAmountTrend set to false, so its lock decays over lockLossTime instead of
            // vanishing at once.
            if (targetCar != null)
            {
                if (!targetableCars.Contains(targetCar))
                {
                    targetableCars.Add(targetCar);
                    lockAmountTrend = false;
                }

                if (Owner == CarScript.Player && targetCar.damageable.isAlive && TargetMarker.TargetMarkers.ContainsKey(targetCar))
                {
                    TargetMarker.TargetMarkers[targetCar].SetVisible(true);
                    if (Owner.weaponController.weaponDef.CrosshairType == DesertWars.CrosshairType.LockOn)
                        TargetMarker.TargetMarkers[targetCar].SetLockAmount(lockValue);
                }
            }

            // After sorting, the comparer's preferred candidate is at index 0.
            targetableCars.Sort(_comparer);

            if (targetableCars.Count > 0)
            {
                // With a LockTime of 2 seconds, a 0.5-second step adds 0.25 to the lock. While
                // decaying over 0.4 seconds, a 0.1-second step removes 0.25, and reaching 0 clears
                // targetCar.
                if (targetCar == targetableCars[0])
                {
                    if (lockAmountTrend)
                        lockValue = Mathf.Clamp01(lockValue + deltaTime / Owner.weaponController.weaponDef.LockTime);
                    else
                    {
                        lockValue = Mathf.Clamp01(lockValue - deltaTime / lockLossTime);
                        if(targetCar != null && lockValue == 0)
                        {
                            targetCar = null;
                        }
                    }
                }
                else
                {
                    // A different top candidate replaces the target and restarts the lock from 0.
                    targetCar = targetableCars.First();
                    lockValue = 0;
                }
            }
        }
    }
}
