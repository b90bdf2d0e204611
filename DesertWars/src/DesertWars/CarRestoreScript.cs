/*
 * Every frame adds the car's movement to TotalDistancePlayer when it is the main player's car, and
 * each StorePeriod second saves its pose if it stands upright and is alive. ResetCar moves the car
 * to that saved pose and resets the vehicle controller if there is one. Start saves the starting
 * pose, so a reset before the first save returns the car to where it began.
 */
using UnityEngine;

namespace DesertWars
{
    /// <summary>
    /// Keeps the car's last good pose (upright, on the ground) and puts the car back there on
    /// reset; counts the distance the player's car has travelled.
    /// </summary>
    public class CarRestoreScript : MonoBehaviour
    {
        /// <summary>
        /// Static, so there is one total for all instances; only the main player's car adds to it.
        /// </summary>
        public static float TotalDistancePlayer;

        private const float StorePeriod = 1f;

        private Vector3 _position;
        private Quaternion _rotation;
        private Vector3 _lastPosition;
        private float _storeTimer;
        private CarScript _car;
        private EVP.VehicleController _vehicleController;

        private void Start()
        {
            _car = GetComponent<CarScript>();
            _vehicleController = GetComponent<EVP.VehicleController>();
            StorePosition(transform.position, transform.rotation);
            _lastPosition = transform.position;
        }

        public void StorePosition(Vector3 position, Quaternion rotation)
        {
            _position = position;
            _rotation = rotation;
        }

        public void ResetCar()
        {
            transform.position = _position;
            transform.rotation = _rotation;
            if (_vehicleController != null)
            {
                _vehicleController.ResetVehicle();
            }
        }

        private void Update()
        {
            if (_car != null && _car.IsMainPlayer)
            {
                TotalDistancePlayer += (transform.position - _lastPosition).magnitude;
            }
            _lastPosition = transform.position;

            _storeTimer += Time.deltaTime;
            if (_storeTimer >= StorePeriod)
            {
                _storeTimer = 0f;
                // Only an upright pose is worth going back to.
                if (Vector3.Dot(transform.up, Vector3.up) > 0.9f && (_car == null || _car.damageable.isAlive))
                {
                    // Keeps only the heading, so a car saved slightly tilted comes back level.
                    StorePosition(transform.position, Quaternion.Euler(0f, transform.eulerAngles.y, 0f));
                }
            }
        }
    }
}
