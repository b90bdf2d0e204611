/*
 * Rescues the locally owned car when it flips or stalls. A coroutine checks once a second whether
 * the car is upside down, counting flipped checks up and upright ones down, and after more than 2
 * net flipped checks it rights the car and lifts it. Separately, Update times how long IsStuck
 * holds and calls ResetThisVehicle after 1.6 seconds of continuous stall.
 */
namespace DesertWars
{
    using System.Collections;
    using UnityEngine;

    public class StuckDetector : MonoBehaviour
    {
       
        private Rigidbody m_rigidbody;
        private CarScript _owner;
        private int _badPositionDetectedCounter;
        private const int _maxBadPositionCounter = 2;
        private CollisionChecker _collisionChecker;
        private const float _respawnOffset = 1.6f;
        private void Start()
        {
            _collisionChecker = GetComponentInChildren<CollisionChecker>();
            _owner = GetComponent<CarScript>();
            m_rigidbody = GetComponent<Rigidbody>();
            StartCoroutine(CheckForStuckOnTop());
        }

        private IEnumerator CheckForStuckOnTop()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                // чтобы не перевернули
                if (!_owner.PhotonView.isMine) continue;
                // A negative dot product means the car's up axis points below the horizontal.
                if (Vector3.Dot(transform.up, Vector3.up) < 0f)
                {
                    _badPositionDetectedCounter++;
                }
                else
                {
                    _badPositionDetectedCounter--;
                }

                // Kept at zero or above so upright time cannot bank credit against later flips.
                _badPositionDetectedCounter = Mathf.Max(_badPositionDetectedCounter, 0);

                // Three flipped checks in a row, about three seconds, bring the counter to 3 and
                // trigger the rescue.
                if (_badPositionDetectedCounter > _maxBadPositionCounter)
                {
                    _badPositionDetectedCounter = 0;
                    Vector3 localEulerAngles = transform.localEulerAngles;
                    // Keeps only the heading, zeroing pitch and roll, then lifts the car 1.6 units
                    // plus a random offset of one unit in any direction.
                    m_rigidbody.MoveRotation(Quaternion.Euler(0f, localEulerAngles.y, 0f));
                    m_rigidbody.MovePosition(m_rigidbody.position + Vector3.up * _respawnOffset + UnityEngine.Random.onUnitSphere);
                }
            }
        }

        private void Update()
        {
            if (!_owner.PhotonView.isMine) return;
            bool stuck = IsStuck();
	        
            // Any frame that is not stuck restarts the timer, so the 1.6 seconds must be
            // continuous.
            if (!stuck)
            {
                stuckTime = 0f;
                return;
            }
	        
            stuckTime += Time.deltaTime;
	        
            if (stuckTime > _stuckOnBottomMaxTime)
            {
                stuckTime = 0f;
                _owner.ResetThisVehicle();
            }
        }

        private const float _stuckOnBottomMaxTime = 1.6f;
        private float stuckTime = 0f;


        
        public bool IsStuck()
        {
            // Stopped means speed below 0.2 while the throttle magnitude is above 0.1, so the car
            // is driven but not moving.
            bool carStopped = _owner._vehicleController.speed < 0.2f && Mathf.Abs(_owner._vehicleController.throttleInput) > 0.1f;

            if (!carStopped)
            {
                return false;
            }
	        
            // A stopped car touching something under it counts as stuck by itself.
            if (_collisionChecker.Bottom.IsTriggered)
            {
                return true;
            }

            if (!(_collisionChecker.Front.IsTriggered ||
                _collisionChecker.Left.IsTriggered||
                _collisionChecker.Right.IsTriggered||
                _collisionChecker.Back.IsTriggered))
            {
                return false;
            }
            
            Vector3 angles = transform.eulerAngles;
            // Angles are folded into 0 to 180 so a tilt either way compares alike: x of 320
            // becomes 40 and is not stuck, while 300 becomes 60 and is.
            float xAngle = angles.x > 180f ? 360f - angles.x : angles.x;
            float zAngle = angles.z > 180f ? 360f - angles.z : angles.z;
            return zAngle > 50f || xAngle > 50f;
        }
    }
}
