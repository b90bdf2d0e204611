namespace DesertWars
{
    using EVP;
    using UnityEngine;

    /// <summary>
    /// The bot's counterpart of VehicleStandardInput: steers the VehicleController toward the next
    /// waypoint of the VehiclePath on this car, slows for sharp turns, and never drives faster than
    /// SpeedLimit (which BotSpeedLimit zones lower). A target close behind the car is reached by
    /// backing up with the wheels turned away, so the nose swings toward it. A dead car stops.
    /// </summary>
    public class VehicleBotInput : MonoBehaviour
    {
        // Slow enough that the turn circle (speed squared over the tyres' grip) stays near the
        // smallest the steering allows.
        private const float CornerSpeed = 6f;
        private const float SpeedTolerance = 1f;
        private const float ReverseDistance = 10f;

        public float SpeedLimit { get; set; } = float.MaxValue;

        private VehicleController _vehicle;
        private VehiclePath _path;
        private Damageable _damageable;

        private void Awake()
        {
            _vehicle = GetComponent<VehicleController>();
            _damageable = GetComponent<Damageable>();
        }

        private void OnDisable()
        {
            if (_vehicle != null)
            {
                _vehicle.steerInput = 0f;
                _vehicle.throttleInput = 0f;
                _vehicle.brakeInput = 0f;
            }
        }

        /// <summary>
        /// The angle between the car's heading and the direction to the point, in radians, 0..π.
        /// </summary>
        public float GetAngleToTarget(Vector3 world)
        {
            return Vector3.Angle(transform.forward, world - transform.position) * Mathf.Deg2Rad;
        }

        private void FixedUpdate()
        {
            if (_vehicle == null)
            {
                return;
            }
            if (_path == null)
            {
                _path = GetComponent<VehiclePath>();
            }
            if (_path == null || !_path.HasWaypoint || (_damageable != null && !_damageable.isAlive))
            {
                _vehicle.steerInput = 0f;
                _vehicle.throttleInput = 0f;
                _vehicle.brakeInput = 1f;
                return;
            }

            Vector3 local = transform.InverseTransformPoint(_path.NextWaypoint);
            float angle = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
            Vector3 toDestination = _path.Destination - transform.position;
            toDestination.y = 0f;
            float distance = toDestination.magnitude;
            float speed = _vehicle.speed;

            if (local.z < 0f && distance < ReverseDistance)
            {
                _vehicle.steerInput = -Mathf.Sign(local.x);
                _vehicle.throttleInput = speed > SpeedTolerance ? 0f : -1f;
                _vehicle.brakeInput = speed > SpeedTolerance ? 1f : 0f;
                return;
            }

            _vehicle.steerInput = Mathf.Clamp(angle / _vehicle.maxSteerAngle, -1f, 1f);

            float topSpeed = Mathf.Min(SpeedLimit, _vehicle.maxSpeedForward);
            float desiredSpeed = Mathf.Lerp(topSpeed, Mathf.Min(CornerSpeed, topSpeed), Mathf.Abs(angle) / 90f);
            if (speed < desiredSpeed)
            {
                _vehicle.throttleInput = 1f;
                _vehicle.brakeInput = 0f;
            }
            else if (speed > desiredSpeed + SpeedTolerance)
            {
                _vehicle.throttleInput = 0f;
                _vehicle.brakeInput = 1f;
            }
            else
            {
                _vehicle.throttleInput = 0f;
                _vehicle.brakeInput = 0f;
            }
        }
    }
}
