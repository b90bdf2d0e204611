/*
 * Keeps this object on the vehicle wheel that was nearest to it at Start. Start finds the
 * VehicleController among the parents and searches its wheels. LateUpdate then copies that wheel's
 * position every frame.
 */
using EVP;
using UnityEngine;

namespace DesertWars
{
    public class HubScript : MonoBehaviour
    {
        private VehicleController _vehicleController;
        private Transform _wheelTransform;

        void Start()
        {
            _vehicleController = transform.GetComponentInParent<VehicleController>();
            _wheelTransform = GetClosestWheel();
        }

        private Transform GetClosestWheel()
        {
            // Starts from the first wheel, and the search below replaces it with any closer one.
            Transform closestWheelTransform = _vehicleController.wheels[0].wheelTransform;
            var minDistance = float.MaxValue;
            foreach (var wheel in _vehicleController.wheels)
            {
                // Squared distance gives the same ordering as true distance without a square root.
                var distance = Vector3.SqrMagnitude(wheel.wheelTransform.position - transform.position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestWheelTransform = wheel.wheelTransform;
                }
            }
            return closestWheelTransform;
        }

        /// <summary>
        /// LateUpdate runs after all Update calls, so it uses the wheel's position from that frame.
        /// </summary>
        void LateUpdate()
        {
            transform.position = _wheelTransform.position;
        }
    }
}
